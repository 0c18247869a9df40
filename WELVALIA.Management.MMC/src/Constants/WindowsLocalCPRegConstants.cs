/*
 * Registry paths, value names and data for the credential provider keys and safe-boot service
 * entries.
 */
namespace WELVALIA.Constants
{
    public static class WindowsLocalCPRegConstants
    {
        /// <summary>
        /// The doubled backslashes are C# escapes, so each path holds single separators; both
        /// provider keys sit under SafeModeCredentialProvidersPath.
        /// </summary>
        public const string RDPCredentialProviderKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Authentication\\Credential Providers\\{AEA86AD3-1BDA-4359-A675-C714345D0D4E}";
        public const string WindowsLocalCredentialProviderKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Authentication\\Credential Providers\\{34E89EBB-C596-4F71-B2DE-C5C8AA841475}";
        public const string SafeModeCredentialProvidersPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Authentication\\Credential Providers";
        public const string SafeModeCredentialProvidersKey = "ProhibitFallbacks";
        public const int SafeModeCredentialProvidersValue = 1;
        /// <summary>
        /// Minimal and Network paths differ only in the last segment; SafeModeServiceKey matches
        /// Services.CPProxy.
        /// </summary>
        public const string SafeModeMinimalServicesPath = "SYSTEM\\CurrentControlSet\\Control\\SafeBoot\\Minimal";
        public const string SafeModeNetworkServicesPath = "SYSTEM\\CurrentControlSet\\Control\\SafeBoot\\Network";
        public const string SafeModeServiceKey = "AlrilixCpProxy";
        public const string SafeModeServiceValue = "Service";
    }
}
