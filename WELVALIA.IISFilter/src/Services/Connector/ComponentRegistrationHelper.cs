/*
 * Registers and unregisters this component with the authentication server and identifies it by the
 * current Windows account and machine name, a pair it also supplies to the other connector calls.
 * Registration also sends the executing assembly's four-part version, the default compatibility,
 * the caller's parameters enriched with a cached Windows version, and a one-time startup flag. Two
 * pieces of static state back this. The startup flag is consumed by the first registration allowed
 * to claim it. The Windows version is fetched once on a pool thread with a two-second wait and
 * cached when found.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using NLog;
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace WELVALIA.Services.Connector
{
    public static class ComponentRegistrationHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static bool componentStartup = true;
        private static Object componentStartupLock = new Object();

        /// <param name="additionalParams">Null is allowed</param>
        public static ComponentRegistration RegisterComponent(string componentType, Dictionary<string, string> additionalParams, bool canBeComponentStartup, long? getSettingsOnlyAfterVersion)
        {
            Logger.Debug("Registering component: {0}", componentType);

            var userNameAndMachineName = GetUserNameAndMachineName();
            Logger.Debug("Registering component: {0} (user name = {1}, machine name = {2})",
                componentType, userNameAndMachineName.UserName, userNameAndMachineName.MachineName);

            ComponentState componentState = new ComponentState()
            {
                Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(4),
                Compatibility = Connector.GetDefaultCompatibility()
            };

            // A null dictionary is replaced locally; a non-null one belongs to the caller and
            // gains an ApplicationVersion entry below.
            if (additionalParams == null)
            {
                additionalParams = new Dictionary<string, string>();
            }

            // Windows Version is relatively expensive to get and is not necessary all the time
            if (!additionalParams.ContainsKey("ApplicationVersion"))
            {
                string windowsVersion = GetWindowsVersion();
                // If the version could not be read in time, the key is simply left out, and the
                // next registration tries again.
                if (!string.IsNullOrEmpty(windowsVersion))
                {
                    additionalParams.Add("ApplicationVersion", windowsVersion);
                }
            }

            return Connector.Instance.ApiService_Authentication.RegisterComponent(
                componentType, userNameAndMachineName.UserName, userNameAndMachineName.MachineName, additionalParams, componentState,
                canBeComponentStartup && IsComponentStartup(), getSettingsOnlyAfterVersion);
        }

        public static void UnregisterComponent(string componentType)
        {
            Logger.Debug("Unregistering component: {0}", componentType);
            var userNameAndMachineName = GetUserNameAndMachineName();
            Logger.Debug("Unregistering component: {0} (user name = {1}, machine name = {2})",
                componentType, userNameAndMachineName.UserName, userNameAndMachineName.MachineName);

            Connector.Instance.ApiService_Authentication.UnregisterComponent(
                componentType, userNameAndMachineName.UserName, userNameAndMachineName.MachineName);
        }

        public class UserNameAndMachineName
        {
            public string UserName { get; set; }
            public string MachineName { get; set; }
        }

        public static UserNameAndMachineName GetUserNameAndMachineName()
        {
            var currentUserName = GetCurrentUserName();

            var machineName = Environment.MachineName;
            if (string.IsNullOrEmpty(machineName))
            {
                throw new Exception("Unable to determine machine name");
            }

            Logger.Debug("User name: {0}, Machine name: {1}", currentUserName, machineName);

            return new UserNameAndMachineName() { UserName = currentUserName, MachineName = machineName };
        }

        private static string GetCurrentUserName()
        {
            // Under impersonation GetCurrent returns the impersonated account. LocalSystem and
            // NetworkService are reported as the machine name, so processes running as either
            // appear under the host's name rather than a built-in account name.
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            SecurityIdentifier userSid = wi.User;

            if (new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).Equals(userSid) ||
                new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null).Equals(userSid))
            {
                return Environment.MachineName;
            }

            return wi.Name;
        }

        /// <summary>
        /// Returns true exactly once, to the first caller, and false afterwards; the lock keeps two
        /// concurrent first calls from both getting true.
        /// </summary>
        private static bool IsComponentStartup()
        {
            lock (componentStartupLock)
            {
                bool result = componentStartup;
                componentStartup = false;
                return result;
            }
        }

        private static string windowsVersion = null;
        private static Object windowsVersionLock = new Object();

        private static string GetWindowsVersion()
        {
            // Fast path: a cached non-null version is returned without starting a thread.
            lock (windowsVersionLock)
            {
                if (windowsVersion != null)
                {
                    return windowsVersion;
                }
            }

            var eventLock = new object();
            // eventDisposed, guarded by eventLock, stops a worker that finishes after the
            // two-second wait from calling Set on an event the using block has already disposed.
            bool eventDisposed = false;
            using (var ev = new System.Threading.ManualResetEvent(false))
            {
                System.Threading.ThreadPool.QueueUserWorkItem((o) =>
                {
                    try
                    {
                        var newWindowsVersion = WELVALIA.Utilities.Logging.WindowsVersionLogging.GetWindowsVersionDescription_wmiVersion();
                        Logger.Trace("Windows version: {0}", newWindowsVersion);
                        if (!string.IsNullOrEmpty(newWindowsVersion))
                        {
                            lock (windowsVersionLock)
                            {
                                windowsVersion = newWindowsVersion;
                            }
                        }

                        lock (eventLock)
                        {
                            if (!eventDisposed)
                            {
                                ev.Set();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception skips Set, so the caller waits out the full two seconds and
                        // gets whatever is cached, usually null.
                        Logger.Trace(ex, "Unable to get Windows version");
                    }
                });

                // A worker that finishes after the timeout still fills the cache, so a later call
                // can return the value even though this one returned null.
                ev.WaitOne(TimeSpan.FromSeconds(2));
                lock (eventLock)
                {
                    eventDisposed = true;
                }
            }

            lock (windowsVersionLock)
            {
                return windowsVersion;
            }
        }
    }
}
