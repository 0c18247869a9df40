/*
 * Reports whether Remote Desktop connections are allowed, based on the fDenyTSConnections registry
 * value. The policy key is read first and decides alone when it holds a value; otherwise the local
 * Terminal Server key decides. A Failure is returned when connections are found disabled.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using Microsoft.Win32;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    class RemoteDesktopEnabledPrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title { get { return "Remote Desktop configuration"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            return RemoteDesktopConnectionsEnabled() ? (TaskBase.ResultWrapper)Success : Failure("The current machine is not configured to allow remote access via Remote Desktop.");
        }

        /// <summary>
        /// in case the GPO is configured, asks the GPO, otherwise checks the local configuration
        /// </summary>
        /// <returns></returns>
        private static bool RemoteDesktopConnectionsEnabled()
        {
            bool? result = RemoteDesktopConnectionsEnabled_UsingGPO();
            if (result != null) return result.Value;

            // Reached when the policy value is missing or could not be read.
            return RemoteDesktopConnectionsEnabled_Locally();
        }

        private static bool RemoteDesktopConnectionsEnabled_Locally()
        {
            try
            {
                // GetRegistryValue has already inverted the deny flag, so here true means
                // connections are allowed.
                bool? rdpEnabled = GetRegistryValue(@"SYSTEM\CurrentControlSet\Control\Terminal Server", "fDenyTSConnections");

                if (rdpEnabled.HasValue)
                {
                    Logger.Trace("Remote desktop configuration (local configuration): {0}", rdpEnabled.Value);
                    return rdpEnabled.Value;
                }

                Logger.Trace("Remote desktop configuration (local configuration): not configured (returning it is enabled)");
                return true;

            }
            catch (Exception ex)
            {
                // A read error on the local key counts as disabled, the opposite of a missing
                // value.
                Logger.Trace(ex, "Unable to access Remote desktop configuration (local configuration): {0}");
                return false;
            }
        }

        private static bool? RemoteDesktopConnectionsEnabled_UsingGPO()
        {
            try
            {
                bool? rdpEnabled = GetRegistryValue(@"SOFTWARE\Policies\Microsoft\Windows NT\Terminal Services", "fDenyTSConnections");

                if (rdpEnabled.HasValue)
                {
                    Logger.Trace("Remote desktop configuration (using GPO): {0}", rdpEnabled.Value);
                    return rdpEnabled.Value;
                }

                Logger.Trace("Remote desktop configuration (using GPO): not configured");
                return null;

            }
            catch (Exception ex)
            {
                // Errors reading the policy key return null, so the local setting is used instead.
                Logger.Trace(ex, "Unable to access Remote desktop configuration (using GPO): {0}");
                return null;
            }
        }

        private static bool? GetRegistryValue(string regKey, string propertyName)
        {
            // Requests the 64-bit registry view of HKLM.
            var userHint = RegistryWrapper.GetValue(RegistryView.Registry64, RegistryHive.LocalMachine, regKey, propertyName);
            // Converts the raw value through Int32 to bool and inverts it: fDenyTSConnections 1
            // gives false, 0 gives true, and a missing value gives null. A value that cannot
            // convert to Int32 throws, and both callers catch that.
            return userHint == null ? (bool?)null : !Convert.ToBoolean(Convert.ToInt32(userHint));
        }
    }
}
