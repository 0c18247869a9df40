/*
 * Registers and unregisters this process as a component with the authentication service reached
 * through Connector.Instance, identifying it by the current account and machine name. Registration
 * also sends the default compatibility and the four-part version of this assembly. When the caller
 * did not supply ApplicationVersion, it adds one from a Windows version lookup. Only the first
 * registration in the process is flagged as a startup. The version lookup runs on a pool thread
 * with a two-second wait and caches the first non-empty answer.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities.Logging;
using NLog;

namespace WELVALIA.Services.Connector
{
    public static class ComponentRegistrationHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public class UserNameAndMachineName
        {
            public string UserName { get; set; }
            public string MachineName { get; set; }
        }

        /// <summary>
        /// Connector's default config must be set and must have a Compatibility value before this
        /// is called, because building the state reads it directly.
        /// </summary>
        public static ComponentRegistration RegisterComponent(string componentType, Dictionary<string, string> additionalParams, bool canBeComponentStartup,
            long? getSettingsOnlyAfterVersion)
        {
            Logger.Debug("Registering component: {0}", componentType);
            ComponentRegistrationHelper.UserNameAndMachineName nameAndMachine = GetUserNameAndMachineName();
            Logger.Debug("Registering component: {0} (user name = {1}, machine name = {2})", componentType, nameAndMachine.UserName, nameAndMachine.MachineName);

            var state = new ComponentState
            {
                Compatibility = Connector.GetDefaultCompatibility(),
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4),
            };

            // A null dictionary is replaced with a new one; a dictionary the caller supplied is
            // modified in place when ApplicationVersion is added.
            if (additionalParams == null)
                additionalParams = new Dictionary<string, string>();
            if (!additionalParams.ContainsKey("ApplicationVersion"))
            {
                string winVer = GetWindowsVersion();
                // The lookup can return null after its timeout, and the key is then simply left
                // out.
                if (!string.IsNullOrEmpty(winVer))
                {
                    additionalParams.Add("ApplicationVersion", winVer);
                }
            }

            // Short-circuiting means IsComponentStartup runs only when canBeComponentStartup is
            // true, so a call that cannot be a startup does not use up the one-time flag.
            return Connector.Instance.ApiService_Authentication
                .RegisterComponent(componentType, nameAndMachine.UserName, nameAndMachine.MachineName, additionalParams, state, canBeComponentStartup && IsComponentStartup(), getSettingsOnlyAfterVersion);
        }

        public static void UnregisterComponent(string componentType)
        {
            Logger.Debug("Unregistering component: {0}", componentType);
            UserNameAndMachineName nameAndMachine = GetUserNameAndMachineName();
            Logger.Debug("Unregistering component: {0} (user name = {1}, machine name = {2})", componentType, nameAndMachine.UserName, nameAndMachine.MachineName);
            Connector.Instance.ApiService_Authentication.UnregisterComponent(componentType, nameAndMachine.UserName, nameAndMachine.MachineName);
        }

        /// <summary>
        /// Throws when the machine name is empty. The user name can be the machine name for service
        /// accounts.
        /// </summary>
        public static UserNameAndMachineName GetUserNameAndMachineName()
        {
            string user = GetCurrentUserName();

            string machine = Environment.MachineName;
            if (string.IsNullOrEmpty(machine))
                throw new Exception("Unable to determine machine name");

            Logger.Debug("User name: {0}, Machine name: {1}", user, machine);

            return new ComponentRegistrationHelper.UserNameAndMachineName()
            {
                UserName = user,
                MachineName = machine,
            };
        }

        /// <summary>
        /// On Windows, processes running as LocalSystem or NetworkService report the machine name
        /// instead of the account name.
        /// </summary>
        private static string GetCurrentUserName()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            // Mono has no Windows SIDs (WindowsIdentity.User throws there): the account name stands.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return identity.Name;
            SecurityIdentifier is_sid = identity.User;
            SecurityIdentifier system_sid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            SecurityIdentifier network_sid = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);

            if (system_sid.Equals(is_sid) || network_sid.Equals(is_sid))
            {
                return Environment.MachineName;
            }

            return identity.Name;
        }

        private static readonly object componentStartupLock = new object();
        /// <summary>
        /// Starts true and is cleared on the first read, so exactly one IsComponentStartup call per
        /// process returns true.
        /// </summary>
        private static bool componentStartup = true;
        private static bool IsComponentStartup()
        {
            lock (componentStartupLock)
            {
                var result = componentStartup;
                componentStartup = false;
                return result;
            }
        }

        private static string windowsVersion = null;
        private static readonly object windowsVersionLock = new object();
        /// <summary>
        /// A cached value returns at once. The cache is only read under the lock, not reserved, so
        /// until one lookup succeeds every caller starts its own lookup.
        /// </summary>
        private static string GetWindowsVersion()
        {
            lock (windowsVersionLock)
            {
                if (windowsVersion != null)
                {
                    return windowsVersion;
                }
            }
            // eventDisposed, guarded by eventLock, keeps a worker that outlasts the wait from
            // calling Set on the event after the using block has disposed it.
            var eventLock = new object();
            var eventDisposed = false;
            using (var ev = new ManualResetEvent(false))
            {
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    try
                    {
                        var version = WindowsVersionLogging.GetWindowsVersionDescription_wmiVersion();
                        Logger.Trace("Windows version: {0}", version);
                        if (!string.IsNullOrEmpty(version))
                        {
                            lock (windowsVersionLock)
                            {
                                windowsVersion = version;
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
                    catch (Exception e)
                    {
                        // On failure the event is never set, so the waiting caller uses the full
                        // two seconds.
                        Logger.Trace(e, "Unable to get Windows version");
                    }
                });
                // Waits at most two seconds. A slower lookup still fills the cache for later
                // calls, and this call returns whatever is cached by then, possibly null.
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
