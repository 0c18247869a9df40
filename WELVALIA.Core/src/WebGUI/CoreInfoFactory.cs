/*
 * Builds the CoreInfo record sent to the web console: a UI culture resolved from a locale name,
 * assembly and OS version strings, OS bitness, and an OS role read from WMI. Locale resolution
 * goes from name to LCID to CultureInfo and falls back to the default LCID at each failing step.
 * The OS role is cached in a static field shared by all instances, so once a lookup has stored a
 * value, later calls skip the WMI query.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;

namespace WELVALIA.Core.WebGUI
{
    public class CoreInfoFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Volatile, so a value written by the background query in GetOsType is seen by later calls
        /// on other threads; null means the role is not known yet.
        /// </summary>
        private static volatile string cached_osType;

        private const string osType_unknown = "unknown";

        private const int defaultLcid = 1033;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern int LocaleNameToLCID(string lpName, uint dwFlags);

        public CoreInfoFactory()
        {
        }

        /// <summary>
        /// Runs the WMI query on a pool thread and waits at most three seconds. On timeout it
        /// returns "unknown", but the task keeps running and may still fill the cache for later
        /// calls. A null result from a failed query is not cached, so the next call retries. Any
        /// returned string, including "unknown" for an unmapped ProductType, is cached for good.
        /// Concurrent first calls may each start a query.
        /// </summary>
        private static string GetOsType()
        {
            if (cached_osType != null)
            {
                return cached_osType;
            }


            Task.Run(new Action(() =>
            {
                var osType = GetOsTypeInternal();
                if (osType != null)
                {
                    cached_osType = osType;
                }
            })).Wait(TimeSpan.FromSeconds(3));

            return cached_osType ?? osType_unknown;
        }

        private static string GetOsTypeInternal()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProductType FROM Win32_OperatingSystem"))
                {
                    foreach (var managementBaseObject in searcher.Get())
                    {
                        var item = (ManagementObject)managementBaseObject;
                        // ProductType is read as an unsigned 32-bit value, and only the first
                        // object returned by the query decides the result.
                        var productType = (uint)item.GetPropertyValue("ProductType");
                        switch (productType)
                        {
                            case 1:
                                return "desktop";
                            case 2:
                                return "domaincontroller";
                            case 3:
                                return "server";
                            default:
                                return osType_unknown;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e, "Error while determining operating system type");
            }

            return null;
        }

        /// <summary>
        /// LocaleNameToLCID returns 0 for an unknown name, and the culture fallback also yields 0
        /// for a bad name, so a single check maps both cases to defaultLcid with a warning.
        /// </summary>
        private static int GetLcid(string localeName)
        {
            int lcid;
            try
            {
                lcid = LocaleNameToLCID(localeName, 0);
            }
            catch (EntryPointNotFoundException)
            {
                // Without kernel32 (Mono elsewhere than Windows) the culture tables map the name.
                try { lcid = new CultureInfo(localeName).LCID; } catch (ArgumentException) { lcid = 0; }
            }
            if (lcid == 0)
            {
                Logger.Warn("Unable to process locale {0} (LCID)", localeName);
                return defaultLcid;
            }
            return lcid;
        }

        /// <summary>
        /// Replaces an LCID missing from the culture tables with the default culture instead of
        /// throwing.
        /// </summary>
        private static CultureInfo GetCultureInfo(int lcid)
        {
            try
            {
                return new CultureInfo(lcid);
            }
            catch (CultureNotFoundException e)
            {
                Logger.Warn(e, "Unable to process locale {0} (culture info)", lcid);
                return new CultureInfo(defaultLcid);
            }
        }

        public CoreInfo CreateCoreInfo(string localeName)
        {
            var langInfo = GetCultureInfo(GetLcid(localeName));
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var osVersion = Environment.OSVersion.Version;

            return new CoreInfo
            {
                LangID = langInfo.LCID,
                LangCode = langInfo.Name,

                ProductType = "alrilix",

                ProductVersion = version.ToString(),
                ProductVersionShort = version.Major + "." + version.Minor,
                ProductVersionMajor = version.Major.ToString(),
                Platform = Environment.Is64BitOperatingSystem ? "WINNT64" : "WINNT32",

                OsBuild = osVersion.Major + "." + osVersion.Minor + "." + osVersion.Build,
                OsType = GetOsType(),
            };
        }
    }
}
