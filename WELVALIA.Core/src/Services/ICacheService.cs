/*
 * Checks and increments a report count per reason and component type against fupLimit, and returns
 * one of three ReportFupStatus values.
 */
using WELVALIA.Core.Statistics;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Exceptions;


namespace WELVALIA.Core.Services
{
    public interface ICacheService
    {
        ReportFupStatus CheckAndIncrementReportCountForFup(AuditReason reason, string componentType, int fupLimit);
    }

    public enum ReportFupStatus
    {
        Ok,
        FupLimit,
        CreateFupReport
    }
}
