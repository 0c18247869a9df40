/*
 * Names and strings the IIS filter needs: module and handler type names, assembly, public key
 * token, cookie name, URL placeholder, the internal content path prefix and the file names served
 * under it. The token has the same value as the ADFS adapter's.
 */
using WELVALIA.Utilities.Network;

namespace WELVALIA.Constants
{
    public static class IISFilterConstants
    {
        public const string PathPrefix = "__alrilixInternalContent";
        public const string TwoFactorModuleTypeName = "WELVALIA.IISFilter.TwoFactorModule";
        public const string AssetsHandlerTypeName = "WELVALIA.IISFilter.Assets.AlrilixHttpHandlerFactory";
        public const string TwoFactorAssemblyName = "WELVALIA.IISFilter";
        public const string AssetsHandlerNameAttribute = "AlrilixAssetsHandler";
        public const string PublicKeyToken = "7cbe403b0553565b";
        public const string StorageCustomSessionCookieName = "ESETSECAUTH_data";
        public const string CurrentSiteUrlPlaceholder = "ALRILIX_CURRENT_SITE_URL";
        public static string[] AlrilixFileNames = new string[] { "Asset", "Otp", "WebLoginScreenActions" };
        /// <summary>
        /// Built from the const PathPrefix, so static initialization order does not matter; the
        /// result is the prefix followed by a single asterisk.
        /// </summary>
        public static string AssetsHandlerPath = string.Format("{0}*", PathPrefix);
    }
}
