/*
 * Keeps a registry record, under HKLM, of each web root where the IIS filter is registered. Enable
 * creates the root, app and web-root keys as needed and writes the registration as values. Disable
 * deletes the web root's key, then the app key once it is empty, then prunes empty parent keys.
 * Both name the web root's key through ToKeyName.
 */
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities;
using WELVALIA.Utilities.NET4.Reg;
using Microsoft.Win32;

namespace WELVALIA.Installer.Shared.Utilities
{
    /// <summary>
    /// Records in the registry which web roots of an app have the IIS filter registered: one
    /// subkey per web root under the app's key (backslashes in the root become slashes).
    /// </summary>
    public static class WebAppRegistryUtil
    {
        /// <summary>
        /// The OS bitness picks the view, so a 32-bit process on a 64-bit OS still uses the 64-bit
        /// hive.
        /// </summary>
        private static readonly RegistryView View = OsBitness.Is64BitOs ? RegistryView.Registry64 : RegistryView.Registry32;
        private const string RootKey = @"Software\SOLVEREN\SOLVEREN Secure Authentication\WebApps";

        public static void Enable(string appKey, WebAppRegistrationInfo regInfo)
        {
            using (RegistryKey hklMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, View))
            using (RegistryKey root = hklMachine.OpenOrCreateSubKey(RootKey))
            using (RegistryKey app = root.OpenOrCreateSubKey(appKey))
            using (RegistryKey key = app.OpenOrCreateSubKey(ToKeyName(regInfo.WebRoot)))
            {
                key.SetValue("WebRoot", regInfo.WebRoot);
                key.SetValue("Pipeline", regInfo.Pipeline.GetStringValue());
                key.SetValue("AssetServer", regInfo.AssetServer.GetStringValue());
                // Registry values can't be null, so a missing account name or SID is stored as an
                // empty string.
                key.SetValue("AppPoolAccountName", regInfo.AppPoolAccountName ?? string.Empty);
                key.SetValue("AppPoolAccountSid", regInfo.AppPoolAccountSid?.Value ?? string.Empty);
                key.SetValue("UsesFakeFiles", regInfo.UsesFakeFiles ? 1 : 0);
                key.SetValue("UsesSessionEnabling", regInfo.UsesSessionEnabling ? 1 : 0);
            }
        }

        /// <summary>
        /// Removes the web root's subkey, and the app's key once it holds no more web roots.
        /// </summary>
        public static void Disable(string appKey, string webRoot)
        {
            using (RegistryKey hklMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, View))
            using (RegistryKey root = hklMachine.OpenSubKey(RootKey, true))
            {
                using (RegistryKey app = root?.OpenSubKey(appKey, true))
                {
                    app?.DeleteSubKeyTree(ToKeyName(webRoot), false);
                }
                // The key is reopened after the delete to count what remains; a missing app key
                // gives null, which isn't 0, so nothing is deleted.
                if (root != null && root.OpenSubKey(appKey)?.SubKeyCount == 0)
                {
                    root.DeleteSubKey(appKey);
                }
            }

            RegistryHelper.CleanKeyIfEmpty(RegistryScope.LocalMachine, "WebApps", @"Software\SOLVEREN\SOLVEREN Secure Authentication");
            OurRegistryKeysUtils.Cleanup();
        }

        private static string ToKeyName(string webRoot)
        {
            // Example: C:\inetpub\wwwroot\ becomes C:/inetpub/wwwroot, one key name instead of
            // nested keys.
            return webRoot.TrimEnd('\\').Replace('\\', '/');
        }
    }
}
