/*
 * Accumulates ComponentTypeStatistics over the components of one type: one AddSample call per
 * component, then GetResult returns the totals. Each sample's version is compared with the running
 * assembly's version to count out-of-date components. The oldest component version and the oldest
 * and newest application versions are tracked, along with a count of components allowing non-2FA
 * users and the largest IPC SP count. Name lists are capped; counts are not.
 */
using WELVALIA.Core.Services.ComponentRegistration.Data;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Core.Services.ComponentRegistration.Utils
{
    internal class StatisticsCollector
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private ComponentTypeStatistics statistics;
        private Version currentVersion;

        private const int defaultListsLimit = 50;

        public StatisticsCollector()
        {
            this.statistics = new ComponentTypeStatistics();
            this.statistics.SomeOutOfDate = new List<string>();
            this.statistics.SomeAllowNon2FaUsers = new List<string>();
            // The reference version is the executing assembly's, so "out of date" means older than
            // this build.
            this.currentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Logger.Trace("Current version: {0}", currentVersion);
        }
        public void AddSample(ComponentStateSerializable componentState, string name, bool missingVersionMeansOld, int? listsLimit, bool allowNon2FaUsers, string applicationVersion, int? ipcSpCount = null)
        {
            Logger.Trace("Adding component: {0}", name);
            Version componentVersion = null;
            if (componentState == null || componentState.CurrentVersion == null)
            {
                Logger.Trace("Version is missing");
                if (missingVersionMeansOld)
                {
                    Logger.Trace("Version is missing, marking as old");
                    componentVersion = new Version(2, 6, 99, 99);
                }
            }
            else
            {
                try
                {
                    // Parsing accepts two to four dot-separated numeric parts. Anything else
                    // throws, is logged, and leaves the sample out of the version statistics
                    // instead of failing it.
                    componentVersion = new Version(componentState.CurrentVersion);
                }
                catch
                {
                    Logger.Warn("Invalid version, not marking as out of date: {0}", componentState.CurrentVersion);
                }
            }
            if (componentVersion != null)
            {
                if (componentVersion < currentVersion)
                {
                    Logger.Trace("Older version, will mark as out of date: {0}", componentVersion);
                    statistics.OutOfDateCount++;
         
                    // The count keeps growing while the name list stops at listsLimit, or 50 when
                    // null; a limit of 0 keeps the list empty.
                    if (statistics.SomeOutOfDate.Count < (listsLimit ?? defaultListsLimit))
                    {
                        statistics.SomeOutOfDate.Add(name);
                    }
                }
                // OldestVersion is stored as a string and reparsed on each comparison. It holds
                // the Version.ToString form, so a defaulted missing version appears as 2.6.99.99.
                if (statistics.OldestVersion == null || componentVersion < new Version(statistics.OldestVersion))
                {
                    statistics.OldestVersion = componentVersion.ToString();
                }
            }
            if (allowNon2FaUsers)
            {
                statistics.AllowNon2FaUsersCount++;
                if (statistics.SomeAllowNon2FaUsers.Count < (listsLimit ?? defaultListsLimit))
                {
                    statistics.SomeAllowNon2FaUsers.Add(name);
                }
            }
            Version appVersion = null;
            if (applicationVersion != null)
            {
                try
                {
                    appVersion = new Version(applicationVersion);
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Unable to parse application version: {0}", applicationVersion);
                }
            }
            if (appVersion != null)
            {
                if (statistics.OldestAppVersion == null || appVersion < new Version(statistics.OldestAppVersion))
                {
                    // Unlike OldestVersion, the application version fields keep the caller's
                    // original string, e.g. "3.1" stays "3.1".
                    statistics.OldestAppVersion = applicationVersion;
                }
                if (statistics.NewestAppVersion == null || appVersion > new Version(statistics.NewestAppVersion))
                {
                    statistics.NewestAppVersion = applicationVersion;
                }
            }
            // A null ipcSpCount is skipped, and the first non-null value initializes the maximum.
            if (ipcSpCount != null
                && (statistics.IpcSpMaxCount == null || ipcSpCount > statistics.IpcSpMaxCount))
            {
                statistics.IpcSpMaxCount = ipcSpCount;
            }
            // Count includes every sample, including those whose versions were missing or
            // unparseable.
            statistics.Count++;
        }
        /// <summary>
        /// Returns the live object, so further AddSample calls keep changing a result already
        /// handed out.
        /// </summary>
        public ComponentTypeStatistics GetResult()
        {
            return this.statistics;
        }
    }
}
