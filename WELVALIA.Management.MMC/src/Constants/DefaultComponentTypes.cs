/*
 * Lowercase snake_case identifiers for the built-in component types.
 */
namespace WELVALIA.Constants
{
    public static class DefaultComponentTypes
    {
        public const string WindowsLogin = "windows_login";
        public const string RDP = "rdp";
        /// <summary>
        /// iis_owa is a prefix of iis_owa_ctrl_panel, so a StartsWith test on the first also
        /// matches the second; compare full values.
        /// </summary>
        public const string IIS_OWA = "iis_owa";
        public const string IIS_OWA_CtrlPanel = "iis_owa_ctrl_panel";
        public const string IIS_Sharepoint = "iis_sharepoint";
        public const string IIS_RWA = "iis_rwa";
        public const string IIS_Dynamics = "iis_dynamics";
        public const string IIS_RDWEB = "iis_rdweb";
        public const string RADIUS = "radius";
        public const string ADFS = "adfs";
        public const string WEBCONSOLE = "webconsole";
        public const string CUSTOM = "custom";
        public const string IDENTITY_PROVIDER_CONNECTOR = "identity_provider_connector";
    }
}
