using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using NLog;

namespace WELVALIA.Utilities.Logging
{
    /// <summary>
    /// Logs process, user, OS and assembly details once per logging setup, so support can read them
    /// from the log file.
    /// </summary>
    public class WindowsVersionLogging
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string unknown = "(unknown)";

        public static void PrintWindowsVersion()
        {
            // Runs on a pool thread because the WMI queries can be slow and must not delay
            // startup.
            ThreadPool.QueueUserWorkItem(LoggingOnBackground);
        }

        private static void LoggingOnBackground(object o)
        {
            // Every getter returns null on failure and the caller prints "(unknown)", so one
            // failing probe never stops the others.
            Logger.Debug("Process ID: " + (GetProcessId() ?? unknown));

            Logger.Debug("Current user (1): " + (GetUserName1() ?? unknown));
            Logger.Debug("Current user (2): " + (GetUserName2() ?? unknown));

            // The text says this value may be wrong, so readers trust the WMI lines that follow.
            Logger.Debug("Windows version (1): " + (GetWindowsVersionDescription() ?? unknown) + " (may be incorrect, more details will be logged later)");

            Logger.Debug("Windows version (2): " + (GetWindowsVersionDescription_wmiVersion() ?? unknown) + " (more details will be logged later)");
            Logger.Debug("Windows version (3): " + (GetWindowsVersionDescription_wmiDetails() ?? unknown));

            Logger.Debug("Component version: " + (GetComponentVersion() ?? unknown));
        }

        private static string GetProcessId()
        {
            try
            {
                var currentProcess = Process.GetCurrentProcess();
                return currentProcess.Id.ToString();
            }
            catch
            {
            }
            return null;
        }

        private static string GetUserName1()
        {
            try
            {
                return Environment.UserName;
            }
            catch
            {
            }
            return null;
        }

        private static string GetUserName2()
        {
            try
            {
                return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
            catch
            {
            }
            return null;
        }

        private static string GetWindowsVersionDescription()
        {
            try
            {
                // this method returns incorrect values for 8.1 because the app manifest does not contain EOS instances for Windows 10 and 8.1
                // http://msdn.microsoft.com/library/windows/desktop/dn481241(v=vs.85).aspx#w
                return Environment.OSVersion.VersionString;
            }
            catch
            {
            }
            return null;
        }

        public static string GetWindowsVersionDescription_wmiVersion()
        {
            // An empty list means WMI failed or the property was missing; the caller then prints
            // "(unknown)".
            var pairs = GetFromWMI("Version");
            if (pairs.Count == 0) return null;
            return pairs[0].Value;
        }

        private static string GetWindowsVersionDescription_wmiDetails()
        {
            var pairs = GetFromWMI(
                "BuildNumber",
                "ServicePackMajorVersion", "ServicePackMinorVersion",
                "Caption", "CSDVersion", "BuildType",
                "OSArchitecture",
                "CountryCode", "MUILanguages", "OSLanguage", "Locale",
                "OSProductSuite", "SuiteMask"
                );

            if (pairs.Count == 0) return null;

            return string.Join("; ", pairs.Select((kv) => kv.Key + ": " + kv.Value).ToArray());
        }

        /// <summary>
        /// Returns one pair per property that could be read, in request order. A property that
        /// throws or is null is skipped silently, and a failed query gives an empty list.
        /// </summary>
        private static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> GetFromWMI(params string[] properties)
        {
            var result = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

            try
            {
                // Only the first Win32_OperatingSystem instance is used. If there is none, the
                // null result throws inside the try and an empty list is returned.
                using (var resultsObject =
                    new ManagementObjectSearcher("SELECT " + string.Join(", ", properties) + " FROM Win32_OperatingSystem")
                    .Get()
                    .Cast<ManagementObject>()
                    .Select((x) => x)
                    .FirstOrDefault()
                    )
                {
                    foreach (var propertyName in properties)
                    {
                        try
                        {
                            var value = resultsObject.GetPropertyValue(propertyName);

                            string str = null;

                            // supported only one array dimension, Windows only
                            if (value.GetType().IsArray)
                            {
                                str = string.Join(", ", ((object[])value).Select((x) => x.ToString()).ToArray());
                            }
                            else
                            {
                                str = value.ToString();
                            }

                            result.Add(new System.Collections.Generic.KeyValuePair<string, string>(propertyName, str));
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        private static string GetComponentVersion()
        {
            try
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch
            {
            }
            return null;
        }
    }
}
