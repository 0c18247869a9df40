/*
 * Defines ConfigEntry, the description of one installer setting, and WebAdminConfig, which handles
 * the web console credentials written into the product's config file. Entries apply only when
 * Core_Service is among the features and the installation mode matches their visibility flags, as
 * decided by entriesForFeatures. Values start from defaults and are checked by ValidateConfig,
 * which compares the confirmation with the password and can drop all errors when credentials are
 * optional. FixConfig resets bad values, and ApplyConfigToProduct writes the result.
 * ApplyConfigToProduct stores the password as a salted hash, saves only on change, and restarts
 * the core service when the feature is already installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using WELVALIA.Constants;

namespace WELVALIA.Installer.Shared
{
	/// <summary>
	/// Instances serve as dictionary keys everywhere; with no Equals override they compare by
	/// reference, so lookups need the same instance as the entries lists.
	/// </summary>
	public class ConfigEntry
	{
		private readonly string keyBase;

		public string EntryName;
		public string Feature;
		public string AppConfigKey;
		public string DefaultValue;
		public bool Secured;
		public Func<string, string> Validate;
		/// <summary>
		/// Used instead of Validate for the confirmation entry: it receives the entered value and
		/// the value to match, and returns an error message or null.
		/// </summary>
		public Func<string, string, string> CompareValidation;
		//True: only validated if ConfigEntry is visible
		//False: empty values are accepted. Validated only if not empty
		public bool ValidateWhenVisible;
		public InstallationModes InstallationModesVisibility;
		/// <summary>
		/// When ValidateWhenVisible is set, ValidateConfig checks only visible entries, so setting
		/// this to false turns validation off for such an entry.
		/// </summary>
		public bool Visible = true; //might change in code
		public bool VisibleOnModifyOnlyWhenAdding;
		public IntegrationMode? IntegrationModeOnly;
		/// <summary>
		/// Called by ConfigurePrereqs with the new value and the currently configured value; an
		/// empty lambda means the entry affects no prerequisite.
		/// </summary>
		public Action<string, string> SetToPrereq;

		public ConfigEntry(string keyBase)
		{
			this.keyBase = keyBase;
		}

		/// <summary>
		/// Example: keyBase "ALRILIX_WEBADMIN_CONFIG" with EntryName "WEB_CONSOLE_USER" gives
		/// "ALRILIX_WEBADMIN_CONFIG_WEB_CONSOLE_USER".
		/// </summary>
		public string SessionKey
		{
			get { return string.Format("{0}_{1}", keyBase, EntryName); }
		}

		/// <summary>
		/// SessionKey with "_CURRENT" appended, e.g.
		/// "ALRILIX_COMPUTER_CONFIG_INTEGRATION_MODE_CURRENT".
		/// </summary>
		public string SessionKey_Current
		{
			get { return string.Format("{0}_{1}_CURRENT", keyBase, EntryName); }
		}
	}

	public static class WebAdminConfig
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static List<ConfigEntry> entries = new List<ConfigEntry>();

		/// <summary>
		/// Maps a feature name to an action that ApplyConfigToProduct runs after saving, and only
		/// when that feature was already installed.
		/// </summary>
		public static Dictionary<string, Action> featureToManualActions = new Dictionary<string, Action>();

		public static ConfigEntry entry_WebConsole_User;
		public static ConfigEntry entry_WebConsole_Password;
		public static ConfigEntry entry_WebConsole_Password_Confirm;

		private const string WebConsoleUser = "WEB_CONSOLE_USER";
		private const string WebConsolePassword = "WEB_CONSOLE_PASSWORD";
		private const string WebConsolePasswordConfirm = "WEB_CONSOLE_PASSWORD_CONFIRM";

		/// <summary>
		/// Public and mutable; every feature check and the manual-action lookup compare against
		/// this value.
		/// </summary>
		public static string feature = "Core_Service";
		public static InstallationModes installationModesVisibility = InstallationModes.Install | InstallationModes.Modify | InstallationModes.Upgrade26OrSooner;
		
		/// <summary>
		/// Config key under which the salt is stored next to the password hash.
		/// </summary>
		static string passwordSaltKey = "WebConsolePasswordSalt";
		
		static readonly string keyBase = "ALRILIX_WEBADMIN_CONFIG";
		static WebAdminConfig()
		{
			#region Restart actions

			featureToManualActions.Add("Core_Service", () =>
            {
                // Runs only from ApplyConfigToProduct, inside a try block that logs failures as
                // warnings.
                ServiceUtils.RestartService("ALRILIXCore");
            });

			#endregion

			#region Entries

			entry_WebConsole_User = new ConfigEntry(keyBase) { EntryName = WebConsoleUser, Feature = "Core_Service", AppConfigKey = "WebConsoleUser", DefaultValue = "", Secured = AlrilixConfigKeys.IsSecured("WebConsoleUser"),
				Validate = (val) =>
				                                                                       {
				                                                                           if (val.Length == 0) return "Please enter a non-empty value";
				                                                                           if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
				                                                                           // The name check runs only after the empty and
				                                                                           // whitespace checks pass; its message is returned
				                                                                           // with an "Invalid: " prefix.
				                                                                           string nameError = InputValidations.CheckValidName(val);
				                                                                           if (nameError != null) return "Invalid: " + nameError;
				                                                                           return null;
				                                                                       },
				ValidateWhenVisible = true,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify | InstallationModes.Upgrade26OrSooner,
                VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { },
			};
            entry_WebConsole_Password = new ConfigEntry(keyBase) { EntryName = WebConsolePassword, Feature = "Core_Service", AppConfigKey = "WebConsolePassword", DefaultValue = "", Secured = AlrilixConfigKeys.IsSecured("WebConsolePassword"),
				Validate = (val) =>
				                                                                       {
				                                                                           if (val.Length == 0) return "Please enter a non-empty value";
				                                                                           if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
				                                                                           return null;
				                                                                       },
				ValidateWhenVisible = true,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify | InstallationModes.Upgrade26OrSooner,
                VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { },
			};
            // Has no AppConfigKey, so its value is never written to the file and is only compared
            // with the password. Secured is fixed to true, which masks it in the logs.
            entry_WebConsole_Password_Confirm = new ConfigEntry(keyBase) { EntryName = WebConsolePasswordConfirm, Feature = "Core_Service", DefaultValue = "", Secured = true,
				Validate = (val) =>
				                                                                       {
				                                                                           if (val.Length == 0) return "Please enter a non-empty value";
				                                                                           if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
				                                                                           return null;
				                                                                       },
				CompareValidation = (val1, val2) =>
				                    {
				                        // string.Compare is case-sensitive and culture-aware; any
				                        // non-zero result counts as a mismatch, so "Pw" against
				                        // "pw" fails.
				                        if (string.Compare(val1, val2) != 0) return "Passwords do not match";
				                        return null;
				                    },
				ValidateWhenVisible = true,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify | InstallationModes.Upgrade26OrSooner,
                VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { },
			};

			entries.Add(entry_WebConsole_User);
			entries.Add(entry_WebConsole_Password);
			entries.Add(entry_WebConsole_Password_Confirm);

			#endregion
		}

		/// <summary>
		/// Maps each applicable entry to its DefaultValue, because nothing is read from the
		/// product; without Core_Service in features the result is empty.
		/// </summary>
		public static Dictionary<ConfigEntry, string> GetConfigFromProductForFeatures(List<string> features, InstallationModes installationMode)
		{
			Dictionary<ConfigEntry, string> config = new Dictionary<ConfigEntry, string>();
			Logger.Trace("Loading WebAdmin config for features");
			foreach (ConfigEntry entry in entriesForFeatures(features, installationMode))
			{
				Logger.Trace("WebAdmin config entry: {0}", entry.EntryName);

				//Load from DefaultValue because this config cannot be loaded from product
                Logger.Trace("Using default value: {0} = {1}", entry.EntryName, entry.Secured ? "***" : entry.DefaultValue);

				config.Add(entry, entry.DefaultValue);
			}

			return config;
		}

		/// <summary>
		/// 1) Overwrites the product (AppConfig) value for the key stored as the value of the config entry
		/// 2) Writes the AppConfig key of the Admin Service app options webAdminConfig to the config file specified
		/// </summary>
		public static void ApplyConfigToProduct(Dictionary<ConfigEntry, string> config, List<string> features, List<string> featuresCurrentlyPresent, string configFilePath, InstallationModes installationMode, IntegrationMode integrationMode, string installerUser)
		{
			GetConfigFromProductForFeatures(features, installationMode);

			Logger.Trace("Setting config to WebAdmin");
			// Without Core_Service the method returns before touching the file or its permissions.
			if (!features.Contains(feature)) //'Core_Service'
			{
				//Not interested
				return;
			}

			//Modify setting inside webAdminConfig element of ALRILIX.exe.config
			Logger.Trace("Modifying  WebAdmin config file");
			AppConfig appConfig = new AppConfig(configFilePath, true);
			if (appConfig.CreateIfNotExists())
			{
				Logger.Trace("Config file: {0} was created, setting permisions.", configFilePath);
				ConfigHelper.GetConfigFilePermissions(integrationMode, installerUser, true).Update(configFilePath);
			}
			//In WebAdmin, we apply all config entries, because we do not need to detect changes because session is restarted on any change
			foreach (ConfigEntry entry in entriesForFeatures(features, installationMode))
			{
				// Every current entry has Feature "Core_Service", so this skips none of them.
				if (entry.Feature != feature) continue;

				Logger.Trace("WebAdmin config entry: {0}", entry.EntryName);

				//Appconfig the key defined in webAdminConfig element in ALRILIX.exe.config
				string val = config[entry];
				string appConfigKey = entry.AppConfigKey;
				if (!string.IsNullOrEmpty(appConfigKey))
				{
					//Overwrite product config
                    Logger.Trace("Configuring product based on WebAdmin config entry: {0} = {1} (exe path: {2}, app config key: {3})", entry.EntryName, entry.Secured ? "***" : val, configFilePath, appConfigKey);

					// A new salt is generated on every apply, so the stored hash and salt change
					// even when the password is the same.
					if (entry == entry_WebConsole_Password)
					{
						if (val.Length > 0)
						{
							string salt = CryptoHelper.generateSalt();
							// The hashed input is password + ".ALRILIX." + salt, for example "pw" and
							// salt "s" give "pw.ALRILIX.s". Whatever verifies the password must build
							// the same string.
							string hash = CryptoHelper.HashDataWithoutSalt(val + ".ALRILIX." + salt);

							appConfig.Set(appConfigKey, entry.Secured ? CryptoHelper.EncryptStringToStringWithIV_Aes(hash) : hash);
							// Whether the salt is encrypted depends on the IsSecured lookup for
							// its own key, independently of the password entry.
							appConfig.Set(passwordSaltKey, AlrilixConfigKeys.IsSecured("WebConsolePasswordSalt") ? CryptoHelper.EncryptStringToStringWithIV_Aes(salt) : salt);
						}
						else
						{
							// An empty password clears both the hash and the salt.
							appConfig.Set(appConfigKey, "");
							appConfig.Set(passwordSaltKey, "");
						}
					}
					else
					{
						if (val.Length > 0)
						{
							appConfig.Set(appConfigKey, entry.Secured ? CryptoHelper.EncryptStringToStringWithIV_Aes(val) : val);
						}
						else
						{
							// Empty values are written as they are and never encrypted.
							appConfig.Set(appConfigKey, val);
						}
					}
				}
			}

			//only restart services if the feature is already installed
			if (appConfig.WasChanged())
			{
				// The manual action runs only when the file was saved and the feature was present
				// before this install. A failing action is logged as a warning and does not stop
				// the permission update below.
				appConfig.Save();
				if (featuresCurrentlyPresent.Contains(feature))
				{
					Logger.Trace("Running manual actions for feature {0}", feature);
					try
					{
						Action manualAction;
						if (featureToManualActions.TryGetValue(feature, out manualAction))
						{
							manualAction();
						}
						Logger.Trace("Manual actions for feature ran successfully: {0}", feature);
					}
					catch (Exception exc)
					{
						Logger.Warn(exc, "Error while running manual actions for feature: {0}.", feature);
					}
				}
			}

			ConfigHelper.GetConfigFilePermissions(integrationMode, installerUser, true).Update(configFilePath);
		}

		public static Dictionary<ConfigEntry, string> ValidateConfig(Dictionary<ConfigEntry, string> config, WebConsoleAdminCredentialsStatus webConsoleAdminCredentialsStatus)
		{
			// Returns failing entries mapped to error messages. The confirmation entry is checked
			// only with CompareValidation against the entry named WEB_CONSOLE_PASSWORD, and is
			// skipped when config has no such entry; other entries use Validate.
			Logger.Trace("Validating WebAdmin config");
			Dictionary<ConfigEntry, string> invalid = new Dictionary<ConfigEntry, string>();

			bool webConsoleAdminCredentialsEntered = false;
			foreach (KeyValuePair<ConfigEntry, string> entry in config)
			{
				Logger.Trace("WebAdmin config entry: {0}", entry.Key.EntryName);
				if ((entry.Key.ValidateWhenVisible && entry.Key.Visible) || (!entry.Key.ValidateWhenVisible && !String.IsNullOrEmpty(entry.Value)))
				{
					//Check if admin user/name was entered
					if (entry.Key.EntryName == WebConsoleUser)
						webConsoleAdminCredentialsEntered = !string.IsNullOrWhiteSpace(entry.Value);


					if (entry.Key.EntryName == WebConsolePasswordConfirm)
					{
						//special case - confirm, comparison
						KeyValuePair<ConfigEntry, string> passwordEntry = config.FirstOrDefault(w => w.Key.EntryName == WebConsolePassword);
						// FirstOrDefault gives a default pair with a null Key when no password
						// entry exists.
						if (passwordEntry.Key != null)
						{
							string error = entry.Key.CompareValidation(entry.Value, passwordEntry.Value);
							if (error != null)
							{
								//Invalid
								Logger.Trace("Invalid value for {0}: {1}", entry.Key.EntryName, entry.Key.Secured ? "***" : entry.Value);
								invalid.Add(entry.Key, error);
							}
						}
					}
					else
					{
						string error = entry.Key.Validate(entry.Value);
						if (error != null)
						{
							//Invalid
							Logger.Trace("Invalid value for {0}: {1}", entry.Key.EntryName, entry.Key.Secured ? "***" : entry.Value);
							invalid.Add(entry.Key, error);
						}
					}
				}
			}

			//ignore errors for an optional user admin entry
			if (webConsoleAdminCredentialsStatus == WebConsoleAdminCredentialsStatus.Optional && !webConsoleAdminCredentialsEntered || webConsoleAdminCredentialsStatus == WebConsoleAdminCredentialsStatus.None)
			{
				// && binds before ||, so errors are dropped when the status is None, or when it is
				// Optional and no user name was entered. Optional with an empty user and a
				// mismatched confirmation returns an empty map. Optional with user "admin" returns
				// the errors.
				return new Dictionary<ConfigEntry, string>();
			}

			return invalid;
		}

		public static void FixConfig(Dictionary<ConfigEntry, string> config)
		{
			// Works in place like the computer version: non-empty values that fail Validate go
			// back to DefaultValue, gathered first and assigned after the loop. Here the
			// confirmation entry is judged by Validate alone and is not compared with the
			// password.
			Logger.Trace("Fixing WebAdmin config");
			//Reset all empty or invalid values
			Dictionary<ConfigEntry, string> toReset = new Dictionary<ConfigEntry, string>();
			foreach (KeyValuePair<ConfigEntry, string> entry in config)
			{
				Logger.Trace("WebAdmin config entry: {0}", entry.Key.EntryName);
				if (!String.IsNullOrEmpty(entry.Value) && entry.Key.Validate(entry.Value) != null) //Invalid
				{
					Logger.Trace("Correcting value for {0}: {1} => {2}", entry.Key.EntryName, entry.Key.Secured ? "***" : entry.Value, entry.Key.Secured ? "***" : entry.Key.DefaultValue);
					toReset.Add(entry.Key, entry.Key.DefaultValue);
				}
			}
			foreach (KeyValuePair<ConfigEntry, string> reset in toReset)
			{
				config[reset.Key] = reset.Value;
			}
		}

		public static void ConfigurePrereqs(Dictionary<ConfigEntry, string> config, Dictionary<ConfigEntry, string> currentlyConfiguredConfig)
		{
			// currentlyConfiguredConfig must hold every key of config; all current entries have
			// empty SetToPrereq actions, so this pass only logs.
			Logger.Trace("Configuring prereqs based on WebAdmin config");
			foreach (KeyValuePair<ConfigEntry, string> entry in config)
			{
				Logger.Trace("WebAdmin config entry: {0}", entry.Key.EntryName);
                Logger.Trace("Configuring prereqs based on WebAdmin config entry: {0} = {1}", entry.Key.EntryName, entry.Key.Secured ? "***" : entry.Value);
				string currentlyConfiguredInProductValue = currentlyConfiguredConfig[entry.Key];
                Logger.Trace("Currently configured in product: {0} = {1}", entry.Key.EntryName, entry.Key.Secured ? "***" : currentlyConfiguredInProductValue);

				entry.Key.SetToPrereq(entry.Value, currentlyConfiguredInProductValue);
			}
		}

		public static IEnumerable<ConfigEntry> entriesForFeatures(List<string> features, InstallationModes installationMode)
		{
			Logger.Trace("Features: {0}", string.Join(",", features));
			Logger.Trace("Installation mode: {0}", installationMode);

			// Returns an empty list when features lacks Core_Service. Otherwise an entry passes if
			// its flags equal All or share a bit with installationMode; Modify against
			// Install|Modify|Upgrade26OrSooner shares the Modify bit.
			if (features.Contains(feature))
			{
				// Where is lazy, so the filter and its trace lines run again each time the result
				// is enumerated, including once for the log line below.
				var entriesToReturn = entries.Where(entry =>
				{
					Logger.Trace("Entry: {0}", entry.EntryName);
					Logger.Trace("Entry visibility: {0}", entry.InstallationModesVisibility);
					return entry.InstallationModesVisibility == InstallationModes.All || (entry.InstallationModesVisibility & installationMode) != 0;
				});

				Logger.Trace("Result: {0}", string.Join(", ", entriesToReturn.Select(x => x.EntryName)));

				return entriesToReturn;
			}

			return new List<ConfigEntry>();
		}
	}
}
