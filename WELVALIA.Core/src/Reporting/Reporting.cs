/*
 * Report event contracts. IReportEvents covers UI paging, graphs, export to a file, adding events,
 * Elasticsearch connection checks, and cleanup of old events and exported files. Internal helpers
 * process a batch of documents with a timezone offset in minutes. They also compute time steps and
 * labels at one of eight date intervals, from Second to Year.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Core.Reporting.ElasticConnector;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using WELVALIA.Utilities;
using Newtonsoft.Json;
using WELVALIA.Core.Reporting.ElasticConnector.Models;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.Reporting
{
    public interface IReportEvents
    {
        ReportFilterOptions GetReportFilterOptions();
        /// <summary>
        /// firstRowIndex and lastRowIndex pick the range of rows to return for one UI page.
        /// </summary>
        Task<ReportEventUiDataResponse> GetEventReportForUiAsync(ReportFilter filter, int firstRowIndex, int lastRowIndex);
        Task<ReportGraphDataResponse> GetEventReportGraphAsync(ReportFilter filter, int timeDataLimit, int timeLabelLimit, int pieLabelLimit);
        Task ExportEventReportForUiAsync(ReportFilter filter, string format, string folder, string filename, int? timezoneOffset);
        Task AddEventAsync(ReportEventDataSerializable eventData);
        bool CheckElasticSearchConnection(string address, string username, string password, string certificateHash);
        Task CleanOldEventReports();
        void CleanOldExportedReports();
        /// <summary>
        /// Returns a stream over the exported report and gives its resolved path through fullPath.
        /// </summary>
        Stream GetExportedReport(string guid, string path, out string fullPath);
        bool SetElasticClient(bool disconnectIfFailed);
    }

    internal interface IAllDataProcessing
    {
        void ProcessData(IReadOnlyCollection<ReportEventDataSerializable> documents, int timezoneOffsetMinutes);
    }

    internal enum WELVALIADateInterval
    {
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Quarter,
        Year
    }

    /// <summary>
    /// Each implementation names its interval through Interval and the matching grouping text
    /// through GroupingText.
    /// </summary>
    internal interface ITimeDeltaCalcultator
    {
        long Calc(DateTime start, DateTime end);
        DateTime Label(DateTime start, int labelCount);
        string GroupingText();
        WELVALIADateInterval Interval();
    }
}
