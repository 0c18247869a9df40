/*
 * Stores report events in Elasticsearch and reads them back for the web console. SetElasticClient
 * builds one shared client from the stored report settings and publishes it in _elasticService.
 * Every other method reads that field: AddEventAsync and CleanOldEventReports quietly give up when
 * it is null, while the rest go through Elastic, which throws. Table pages use from/size paging,
 * while the graph and the CSV export stream every match through the scroll in ForAllEvents.
 * Exports are written to per-export folders on disk, served by GetExportedReport and removed by
 * age in CleanOldExportedReports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NLog;
using WELVALIA.Constants;
using WELVALIA.Core.Reporting.ElasticConnector;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Core.Reporting
{
    /// <summary>
    /// Report events (audit entries and error log lines) kept in the Elasticsearch set up in the
    /// report settings: adding, the web console's table, graph and export, and the cleanups.
    /// Without a connected Elasticsearch events are dropped and queries fail.
    /// </summary>
    public partial class ReportEvents : IReportEvents
    {
        // Only Warn and below here: an Error would come back through the report log target.
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each scroll call asks Elasticsearch to keep the scroll context for one more minute, so
        /// processing one page may take up to that long before the next ScrollAsync.
        /// </summary>
        private const string ScrollTime = "1m";
        /// <summary>
        /// Page size of every scroll request; ForAllEvents hands its callback batches of at most
        /// this many events.
        /// </summary>
        private const int ScrollPageSize = 1000;

        private readonly IStorageProvider _storageProvider;
        /// <summary>
        /// Serializes SetElasticClient calls so two reconnects cannot interleave creating and
        /// publishing a client; readers don't take it and only read _elasticService.
        /// </summary>
        private readonly object _clientLock = new object();
        /// <summary>
        /// Null while not connected; SetElasticClient replaces it whole and never modifies it in
        /// place.
        /// </summary>
        private IElasticService _elasticService;

        public ReportEvents(IStorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        private IElasticService Elastic
        {
            get
            {
                // The field is read once into a local, so a concurrent SetElasticClient setting it
                // to null between the check and the return cannot make this getter return null.
                var elastic = _elasticService;
                if (elastic == null)
                {
                    throw new WelvaliaException("Elasticsearch is not configured or not connected");
                }
                return elastic;
            }
        }

        /// <summary>
        /// Connects to the configured Elasticsearch (creating the index when missing). A failed
        /// connection keeps the previous client unless disconnectIfFailed.
        /// </summary>
        public bool SetElasticClient(bool disconnectIfFailed)
        {
            // Settings are read before the lock is taken; a missing report section or
            // ElasticSearch part gives null and is treated like an empty address.
            var settings = new CoreSettingsAccess(_storageProvider.Get().settingsProvider).GetReports(securePasswords: false)?.ElasticSearch;
            lock (_clientLock)
            {
                // No address means Elasticsearch is switched off: the client is dropped whatever
                // disconnectIfFailed says.
                if (settings == null || string.IsNullOrEmpty(settings.Address))
                {
                    Logger.Debug("Elasticsearch not configured");
                    _elasticService = null;
                    return false;
                }
                try
                {
                    var elastic = new ElasticService(new Uri(settings.Address), settings.Username, settings.Password, settings.CertificateHash, ReportEventDataConstants.defaultIndex);
                    // The index is created only when it is missing; an existing index keeps its
                    // data.
                    if (!elastic.IndexExists())
                    {
                        elastic.CreateIndex();
                    }
                    // Blocks on the async call because this method is synchronous; a failure here
                    // lands in the catch before the new client is published, so a half-configured
                    // client is never stored.
                    elastic.SetMaxResultWindow(settings.MaxResultWindow).GetAwaiter().GetResult();
                    // Published only after every step above has succeeded.
                    _elasticService = elastic;
                    Logger.Info("Connected to Elasticsearch {0}", elastic.GetVersion());
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Unable to connect to Elasticsearch at {0}", settings.Address);
                    if (disconnectIfFailed)
                    {
                        _elasticService = null;
                    }
                    return false;
                }
            }
        }

        public bool CheckElasticSearchConnection(string address, string username, string password, string certificateHash)
        {
            try
            {
                // Only constructs a client for the given values; the stored settings and
                // _elasticService are untouched, and any exception from the constructor, such as a
                // malformed address in new Uri, is reported as false.
                new ElasticService(new Uri(address), username, password, certificateHash, ReportEventDataConstants.defaultIndex);
                return true;
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Elasticsearch connection check to {0} failed", address);
                return false;
            }
        }

        public async Task AddEventAsync(ReportEventDataSerializable eventData)
        {
            // Read once; without a client the event is dropped silently, so logging keeps working
            // while Elasticsearch is off.
            var elastic = _elasticService;
            if (elastic == null)
            {
                return;
            }
            try
            {
                // An indexing failure is logged below and swallowed, so callers never get an
                // exception from here.
                await elastic.IndexDocumentAsync(eventData);
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to store report event {0}", eventData.id);
            }
        }

        public ReportFilterOptions GetReportFilterOptions()
        {
            // The invariant culture's ToTitleCase gives the same names on every machine; it
            // capitalizes the first letter of each word, so a value such as "user login" is shown
            // as "User Login".
            var textInfo = CultureInfo.InvariantCulture.TextInfo;
            var options = new ReportFilterOptions();
            foreach (AuditEvent auditEvent in Enum.GetValues(typeof(AuditEvent)))
            {
                options.ReportEventTypes.Add(new ReportEventUiType { Name = textInfo.ToTitleCase(auditEvent.GetStringValue()) });
            }
            // The two log levels are listed after the audit events, named as NLog's ToString gives
            // them (Error, Fatal).
            foreach (var level in new[] { NLog.LogLevel.Error, NLog.LogLevel.Fatal })
            {
                options.ReportEventTypes.Add(new ReportEventUiType { Name = level.ToString() });
            }
            foreach (var result in AuditLog.AuditResultMap.Values)
            {
                options.ReportResultTypes.Add(result);
            }
            return options;
        }

        private JObject CreateSearchRequest(ReportFilter filter)
        {
            // The sort comes from GetSearchRequestWithSort and the query is set on top of it, so
            // any query that request carried is replaced by the filter query.
            var request = Elastic.GetSearchRequestWithSort(filter);
            request["query"] = Elastic.GetFilterQuery(filter);
            return request;
        }

        public async Task<ReportEventUiDataResponse> GetEventReportForUiAsync(ReportFilter filter, int firstRowIndex, int lastRowIndex)
        {
            var request = CreateSearchRequest(filter);
            // Rows are zero-based: rows 0..49 give from 0 and size 50. A last index below the
            // first gives size 0 instead of a negative size.
            request["from"] = firstRowIndex;
            request["size"] = Math.Max(0, lastRowIndex - firstRowIndex + 1);
            var response = await Elastic.SearchAsync<ReportEventDataSerializable>(request);
            // CountAsync gets no filter, so TotalCount is the unfiltered count, next to
            // FilteredCount from the search hits.
            var count = await Elastic.CountAsync();

            // Elasticsearch rejects a from + size beyond the index's max_result_window, so the
            // limit set in SetElasticClient comes back with every page. LastRowIndex is
            // FirstRowIndex - 1 when there are no hits; for example, first row 100 with no hits
            // gives 99.
            return new ReportEventUiDataResponse
            {
                ReportEvents = response.Hits.Hits.Select(h => ToUiData(h.Source)).ToList(),
                TotalCount = count.Count,
                FilteredCount = response.Hits.Total,
                FirstRowIndex = firstRowIndex,
                LastRowIndex = firstRowIndex + response.Hits.Hits.Length - 1,
                MaxResultWindow = await Elastic.GetMaxResultWindow()
            };
        }

        /// <summary>
        /// ComponentType falls back to the raw component_type when no component type name was
        /// stored; Result comes from audit_entry_type.
        /// </summary>
        private static ReportEventUiData ToUiData(ReportEventDataSerializable e)
        {
            return new ReportEventUiData
            {
                Id = e.id,
                Time = e.time,
                Type = new ReportEventUiType { Name = e.eventType },
                User = e.user,
                Realm = e.realm,
                ComponentType = e.component_type_name ?? e.component_type,
                Component = e.component_name,
                Info = e.info,
                Caller = e.audit_caller_name,
                Result = e.audit_entry_type
            };
        }

        /// <summary>
        /// Every event the filter selects, page by page through a scroll.
        /// </summary>
        private async Task ForAllEvents(ReportFilter filter, Action<IReadOnlyCollection<ReportEventDataSerializable>> process)
        {
            // Same sort and filter as the table, but with no from, so scrolling starts at the
            // first match.
            var request = CreateSearchRequest(filter);
            request["size"] = ScrollPageSize;
            // The first search opens the scroll; each later page is fetched with the scroll id
            // from the previous response.
            var response = await Elastic.SearchAsync<ReportEventDataSerializable>(request, ScrollTime);
            // The loop ends on the first empty page or when no scroll id comes back; an empty
            // result never calls process.
            while (response.Hits.Hits.Length > 0)
            {
                // Each page is copied into a list before the callback, so the callback may keep
                // it.
                process(response.Hits.Hits.Select(h => h.Source).ToList());
                if (string.IsNullOrEmpty(response.ScrollId))
                    break;
                response = await Elastic.ScrollAsync<ReportEventDataSerializable>(response.ScrollId, ScrollTime);
            }
        }

        /// <summary>
        /// The finest time grouping that needs at most timeDataLimit buckets; the most frequent
        /// event types get their own time set (timeLabelLimit) and pie slice (pieLabelLimit), the
        /// rest is counted as "Other".
        /// </summary>
        public async Task<ReportGraphDataResponse> GetEventReportGraphAsync(ReportFilter filter, int timeDataLimit, int timeLabelLimit, int pieLabelLimit)
        {
            // Every matching event is held in memory as a (time, type) pair; a null type is
            // counted under the empty label.
            var events = new List<Tuple<DateTime, string>>();
            await ForAllEvents(filter, batch => events.AddRange(batch.Select(e => Tuple.Create(e.time, e.eventType ?? ""))));

            var response = new ReportGraphDataResponse
            {
                TimeDataLabels = new List<DateTime>(),
                TimeDataSets = new List<ReportGraphTimeSet>(),
                PieDataSets = new List<ReportGraphResumeSet>()
            };
            // With nothing matched, the labels and sets stay empty, and the Min/Max below never
            // run on an empty list, where they would throw.
            if (events.Count == 0)
            {
                return response;
            }

            // The filter bounds win over the data; only an open side of the range falls back to
            // the earliest or latest event.
            var start = filter?.TimeFrom ?? events.Min(e => e.Item1);
            var end = filter?.TimeTo ?? events.Max(e => e.Item1);
            ITimeDeltaCalcultator[] calculators = { new TimeDeltaMinutes(), new TimeDeltaHours(), new TimeDeltaDays(), new TimeDeltaWeeks(), new TimeDeltaMonths(), new TimeDeltaYears() };
            // Calculators run from finest to coarsest, and the first whose bucket count Calc + 1
            // fits in timeDataLimit is taken. If, say, minutes give 330 and hours 5 with a limit
            // of 10, hours wins with 6 buckets. When none fits, years is used and its count is cut
            // to the limit.
            var calculator = calculators.FirstOrDefault(c => c.Calc(start, end) + 1 <= timeDataLimit) ?? calculators.Last();
            // At least 1, so a zero or negative limit still gives one bucket; at most
            // timeDataLimit, which matters for the years fallback.
            var buckets = (int)Math.Max(1, Math.Min(calculator.Calc(start, end) + 1, timeDataLimit));
            // The start is replaced by the grouping's first label, and every label is then derived
            // from it by index.
            start = calculator.Label(start, 0);
            for (int i = 0; i < buckets; i++)
            {
                response.TimeDataLabels.Add(calculator.Label(start, i));
            }
            response.TimeDataGrouping = calculator.GroupingText();

            // Types ordered by event count, most frequent first; LINQ ordering is stable, so ties
            // keep their first-seen order.
            var byType = events.GroupBy(e => e.Item2).OrderByDescending(g => g.Count()).ToList();
            // top(limit) keeps the first limit types as their own sets and merges the rest into
            // one "Other" set, added only when something is left. A negative limit works like 0
            // and puts every event in "Other".
            Func<int, List<Tuple<string, IEnumerable<Tuple<DateTime, string>>>>> top = limit =>
            {
                var sets = byType.Take(Math.Max(0, limit)).Select(g => Tuple.Create(g.Key, (IEnumerable<Tuple<DateTime, string>>)g)).ToList();
                var rest = byType.Skip(Math.Max(0, limit)).SelectMany(g => g).ToList();
                if (rest.Count > 0)
                    sets.Add(Tuple.Create("Other", (IEnumerable<Tuple<DateTime, string>>)rest));
                return sets;
            };

            var labels = response.TimeDataLabels.ToList();
            foreach (var set in top(timeLabelLimit))
            {
                var data = new long[buckets];
                foreach (var e in set.Item2)
                {
                    // Labels are ascending, so the search finds the bucket whose label is at or
                    // before the time. With labels 10:00, 11:00 and 12:00, an event at 11:30 gives
                    // ~2, then ~(~2) - 1 = 1, the 11:00 bucket; an event at exactly 11:00 returns
                    // 1 directly.
                    var index = labels.BinarySearch(e.Item1);
                    if (index < 0)
                        index = ~index - 1;
                    // An event before the first label gives -1 and is not counted; one after the
                    // last label lands in the last bucket.
                    if (index >= 0 && index < buckets)
                        data[index]++;
                }
                response.TimeDataSets.Add(new ReportGraphTimeSet { Label = set.Item1, Data = data.ToList() });
            }
            foreach (var set in top(pieLabelLimit))
            {
                // Pie slices count events, not buckets, so an event that fell outside every bucket
                // is still counted here.
                response.PieDataSets.Add(new ReportGraphResumeSet { Label = set.Item1, Count = set.Item2.LongCount() });
            }
            return response;
        }

        public async Task ExportEventReportForUiAsync(ReportFilter filter, string format, string folder, string filename, int? timezoneOffset)
        {
            // Only CSV is written; any other format, including null, is a parameter error before
            // anything touches the disk.
            if (format != "csv")
            {
                throw new WelvaliaParameterException();
            }
            // Creates the folder and any missing parents; an existing folder is reused.
            Directory.CreateDirectory(folder);
            var export = new AllDataExportCSV(WELVALIAConstants.ReportExportCsvDelimiter);
            // A missing offset is passed as 0 to both Init and ProcessData.
            var offset = timezoneOffset ?? 0;
            export.Init(Path.Combine(folder, filename), offset);
            // Close runs in finally so the file is closed even when a scroll page fails; a partial
            // file stays on disk until CleanOldExportedReports removes its folder.
            try
            {
                await ForAllEvents(filter, batch => export.ProcessData(batch, offset));
            }
            finally
            {
                export.Close();
            }
        }

        public async Task CleanOldEventReports()
        {
            var settings = new CoreSettingsAccess(_storageProvider.Get().settingsProvider).GetReports(securePasswords: false)?.ElasticSearch;
            // A MonthsToKeepData of zero or below keeps events forever; a disconnected client
            // skips the run instead of throwing through Elastic.
            if (settings == null || settings.MonthsToKeepData <= 0 || _elasticService == null)
            {
                return;
            }
            // AddMonths keeps the day where it can and otherwise clamps it to the last day of the
            // shorter month, so six months back from a 31st ends on a 30th or on the last day of
            // February.
            var deleted = await Elastic.DeleteByQueryAsync(Elastic.GetDeleteQuery(DateTime.UtcNow.AddMonths(-settings.MonthsToKeepData)));
            Logger.Info("Deleted {0} report events older than {1} months", deleted.Deleted, settings.MonthsToKeepData);
        }

        /// <summary>
        /// Exports not downloaded within the cleanup age are deleted with their folder.
        /// </summary>
        public void CleanOldExportedReports()
        {
            if (!Directory.Exists(WELVALIAConstants.ReportsExportDir))
            {
                return;
            }
            // The cutoff is the configured age back from now in UTC, compared with each folder's
            // UTC last-write time.
            var limit = DateTime.UtcNow.AddMinutes(-WELVALIAConstants.ReportExportCleanupAgeInMinutes);
            // Only direct subfolders are checked; a file lying directly in the export folder is
            // never removed.
            foreach (var directory in Directory.GetDirectories(WELVALIAConstants.ReportsExportDir))
            {
                if (Directory.GetLastWriteTimeUtc(directory) < limit)
                {
                    Logger.Debug("Deleting old report export {0}", directory);
                    // Recursive, so the export file goes with its folder.
                    Directory.Delete(directory, true);
                }
            }
        }

        public Stream GetExportedReport(string guid, string path, out string fullPath)
        {
            // Extensions are tried in their listed order and the first existing file wins; guid is
            // used only in the not-found message.
            fullPath = WELVALIAConstants.ReportExportExtensions
                .Select(extension => Path.Combine(path, WELVALIAConstants.ReportsExportFileName + "." + extension))
                .FirstOrDefault(File.Exists);
            if (fullPath == null)
            {
                throw new WelvaliaItemNotFoundException("Exported report not found: " + guid);
            }

            // Outside a WCF web call there is no context, and only the stream is returned.
            var context = WebOperationContext.Current;
            if (context != null)
            {
                context.OutgoingResponse.ContentType = "text/csv";
                context.OutgoingResponse.Headers["Content-Disposition"] = "attachment; filename=" + Path.GetFileName(fullPath);
            }
            // FileShare.Delete lets others delete or rename the file while this stream is open;
            // the caller owns the stream and must dispose it.
            return new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
        }
    }
}
