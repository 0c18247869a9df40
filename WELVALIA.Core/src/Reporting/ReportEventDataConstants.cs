/*
 * Holds string constants for report event type names and a default index name.
 */
namespace WELVALIA.Core.Reporting
{
    class ReportEventDataConstants
    {
        public const string type_audit = "audit";
        public const string type_applog = "applog";

        public const string defaultIndex = "reportevents";
    }
}
