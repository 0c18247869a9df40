/*
 * Counts RADIUS user-not-found reports per day in a process-wide in-memory cache and tells the
 * caller whether to report normally, emit one limit report, or suppress the report. The counter
 * and its per-key lock objects are static, so every instance shares them, and the entry expires at
 * the next local midnight.
 */
using WELVALIA.Services.Interfaces;
using NLog;
using System;
using System.Collections.Concurrent;
using System.DirectoryServices;
using System.Runtime.Caching;

namespace WELVALIA.Core.Services
{
    public class CacheService : ICacheService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly ConcurrentDictionary<string, Object> locks = new ConcurrentDictionary<string, Object>();
        private static readonly ObjectCache memoryCache = new MemoryCache("CompanyReportFupCache", null);
        public const string FupCounterKeyPrefix = "FupCount-";
        public const string RadiusUserNotFoundFupCompanyKey = FupCounterKeyPrefix + "RNotFound-";

        /// <summary>
        /// Example with fupLimit 3: the first and second calls return Ok, the third returns
        /// CreateFupReport, and every later call that day returns FupLimit. With fupLimit 0 the
        /// first call already returns FupLimit. Any exception is logged and treated as Ok.
        /// </summary>
        public ReportFupStatus CheckAndIncrementReportCountForFup(AuditReason reason, string componentType, int fupLimit)
        {
            try
            {
                var reportType = LogType.Unknown;
                if (reason == AuditReason.UserNotFound && componentType == "radius")
                {
                    reportType = LogType.RadiusUserNotFound;
                }

                // Other reason and component pairs are not counted and never touch the cache.
                if (reportType == LogType.Unknown)
                {
                    return ReportFupStatus.Ok;
                }

                string cachedKey = "";
                switch (reportType)
                {
                    case LogType.RadiusUserNotFound: cachedKey = RadiusUserNotFoundFupCompanyKey; break;
                }

                var keyLock = locks.GetOrAdd(cachedKey ?? "", _ => new object());
                int cacheCount;

                // The read, increment and store run under the per-key lock, so concurrent callers
                // cannot both read the same count and lose an increment.
                lock (keyLock)
                {
                    cacheCount = (int?)memoryCache.Get(cachedKey) ?? 0;
                    cacheCount++;
                    // Each write sets the same absolute expiry of midnight after today, so the
                    // next day's first call finds no entry and starts again from 1.
                    memoryCache.Set(cachedKey, cacheCount, DateTime.Now.Date.AddDays(1.0));
                }

                // if is not allowed to report user not found
                if (cacheCount > fupLimit)
                {
                    return ReportFupStatus.FupLimit;
                }

                if (cacheCount == fupLimit)
                {
                    return ReportFupStatus.CreateFupReport;
                }

                return ReportFupStatus.Ok;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while increasing log count");
                return ReportFupStatus.Ok;
            }
        }
    }
}
