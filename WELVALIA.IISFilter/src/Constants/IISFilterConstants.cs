/*
 * Holds the names the IIS filter uses to register its module and asset handler, the reserved path
 * prefix for its own content, its session cookie name and a placeholder for the current site URL.
 */
namespace WELVALIA.Constants
{
	public static class IISFilterConstants
	{
		public const string PathPrefix = "__alrilixInternalContent";
		/// <summary>
		/// The wildcard matches every request path that starts with the prefix, for example
		/// "__alrilixInternalContent/Otp.aspx".
		/// </summary>
		public static string AssetsHandlerPath = $"{PathPrefix}*";
		/// <summary>
		/// Base names of the internal pages; "Otp" matches the Otp.aspx page name used by OtpPage.
		/// </summary>
		public static string[] AlrilixFileNames = new[] { "Asset", "Otp", "WebLoginScreenActions" };

		public const string TwoFactorModuleTypeName = "WELVALIA.IISFilter.TwoFactorModule";
		public const string AssetsHandlerTypeName = "WELVALIA.IISFilter.Assets.AlrilixHttpHandlerFactory";

		public const string TwoFactorAssemblyName = "WELVALIA.IISFilter";
		public const string AssetsHandlerNameAttribute = "AlrilixAssetsHandler";
		public const string PublicKeyToken = "7cbe403b0553565b";
		public const string StorageCustomSessionCookieName = "ESETSECAUTH_data";
		public const string CurrentSiteUrlPlaceholder = "ALRILIX_CURRENT_SITE_URL";
	}
}
