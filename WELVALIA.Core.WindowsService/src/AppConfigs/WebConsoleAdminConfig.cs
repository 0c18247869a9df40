using System;
using WELVALIA.Constants;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Core.WindowsService.AppConfigs
{
	/// <summary>
	/// Reads the webconsole credentials out of the webadmin config file
	/// </summary>
	internal class WebConsoleAdminConfig
    {
		#region Fields
		private const string WebConsoleUserKey = "WebConsoleUser";
		private const string WebConsolePasswordKey = "WebConsolePassword";
		private const string WebConsolePasswordSaltKey = "WebConsolePasswordSalt";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		#endregion

		#region Properties

		public static string WebConsoleUser
		{
			get { return GetAppConfigValue(WebConsoleUserKey, ""); }
		}

		public static string WebConsolePassword
		{
			get { return DecryptKeyIfNeeded(WebConsolePasswordKey, GetAppConfigValue(WebConsolePasswordKey, "")); }
		}

		public static string WebConsolePasswordSalt
		{
			get { return DecryptKeyIfNeeded(WebConsolePasswordSaltKey, GetAppConfigValue(WebConsolePasswordSaltKey, "")); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Get the value out of the webadmin config file.  Throws exception if the file cannot be read.
		/// </summary>
		/// <param name="key">AppSetting key to lookup</param>
		/// <param name="defaultValue">Value to return if not found in AppSetting</param>
		private static string GetAppConfigValue(string key, string defaultValue)
		{
			// The config file is opened again on every read, so each property reflects the file's
			// current contents. The null check below never fires, because a constructor does not
			// return null.
			var appConfig = new AppConfig(WELVALIAConstants.WebAdminConfigFile, false);
			if (appConfig == null)
			{
				Logger.Error("Could not load webadmin config file");
				throw new System.Exception("Could not load webadmin config file");
			}
			
			var value = appConfig.GetOrNull(key);

			return value ?? defaultValue;
		}

		/// <summary>
		/// Clears the one-time credentials so that we don't keep creds on disk
		/// </summary>
		public static void DeleteOneTimeValues()
		{
			var appConfig = new AppConfig(WELVALIAConstants.WebAdminConfigFile, false);
			if (appConfig == null)
			{
				Logger.Error("Could not load webadmin config file");
				throw new System.Exception("Could not load webadmin config file");
			}

			// Every key is set to empty rather than removed. Nothing is written to disk until Save
			// runs.
			appConfig.Set(WebConsoleUserKey, string.Empty);
			appConfig.Set(WebConsolePasswordKey, string.Empty);
			appConfig.Set(WebConsolePasswordSaltKey, string.Empty);
			appConfig.Save();
		}

		public static bool WebConsoleCredentialsExists()
		{
			// Each key is read with a null default, so a missing key and a key blanked by
			// DeleteOneTimeValues both count as absent. All three must be non-empty.
			return (!string.IsNullOrEmpty(GetAppConfigValue(WebConsoleUserKey, null)) &&
					!string.IsNullOrEmpty(GetAppConfigValue(WebConsolePasswordKey, null)) &&
					!string.IsNullOrEmpty(GetAppConfigValue(WebConsolePasswordSaltKey, null)));
		}

		private static string DecryptKeyIfNeeded(string key, string value)
		{
			// Blanked or missing values are returned as they are, without decryption, so cleared
			// credentials read back as empty.
			if (string.IsNullOrEmpty(value)) return value;

			// Only keys that AlrilixConfigKeys reports as secured are decrypted. Any other value is
			// returned exactly as stored.
			if (AlrilixConfigKeys.IsSecured(key))
				return CryptoHelper.DecryptStringFromStringWithIV_Aes(value);

			return value;
		}

		#endregion
    }
}
