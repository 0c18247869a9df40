/*
 * Holds names shared by the OWA plug-in: its module name, two settings keys built on the shared
 * settings prefix, and a lower-cased resource path prefix with its file mask.
 */
namespace WELVALIA.Constants
{
    public static class OwaConstants
    {
        public const string TwoFactorModuleName = "WELVALIA.Owa.TwoFactorModule";

        public const string SettingAllowUnknownUsers = WELVALIAConstants.SettingsPrefix + ".AllowUnknownUsers";

        public const string SettingCookieSecret = WELVALIAConstants.SettingsPrefix + ".CookieSecret";

        /// <summary>
        /// Static readonly rather than const because ToLowerInvariant runs at type initialisation;
        /// the mask below reads this field, so it must stay declared first.
        /// </summary>
        public static readonly string ResourcePathPrefix = WELVALIAConstants.OurCodeName.ToLowerInvariant();

        public static readonly string ResourcePathStaticFileMask = ResourcePathPrefix + "_*";
    }
}
