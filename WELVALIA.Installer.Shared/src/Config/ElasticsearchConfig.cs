/*
 * Defines the Elasticsearch reporting settings the installer asks for and writes them to the
 * product's app config file. All state is static and shared: a static constructor builds six
 * ConfigEntry objects and a restart action, and the public methods work on a Dictionary keyed by
 * those same entry objects. GetConfigFromProductForFeatures produces such a dictionary of
 * defaults. ValidateConfig and FixConfig check or reset its values, and ConfigurePrereqs passes
 * each value to the entry's SetToPrereq. ApplySettingsToProduct writes the values to the file.
 */
using WELVALIA.Constants;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Installer.Shared.Config
{
	public static class ElasticsearchConfig
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		#region Config entries and properties accessors
		/// <summary>
		/// Holds the six entries in the order the static constructor adds them; entriesForFeatures
		/// filters this list, so an entry not added here is never read or written.
		/// </summary>
		public static List<ConfigEntry> entries = new List<ConfigEntry>();
		/// <summary>
		/// Maps a feature name to the action ApplySettingsToProduct runs after saving a changed
		/// config when that feature was already installed.
		/// </summary>
		public static Dictionary<string, Action> featureToManualActions = new Dictionary<string, Action>();
		public static ConfigEntry entry_Elasticsearch_User_Name;
		public static ConfigEntry entry_Elasticsearch_Password;
		public static ConfigEntry entry_Elasticsearch_Password_Confirm;
		public static ConfigEntry entry_Elasticsearch_External_Access;
		public static ConfigEntry entry_Elasticsearch_Certificate_Hash;
		public static ConfigEntry entry_Elasticsearch_Address;
		#endregion

		public static string Feature = WELVALIA.Constants.Installer.ElasticsearchFeature;
		/// <summary>
		/// Install, Modify and Upgrade27OrLater give 1|2|16 = 19, so these entries are hidden on
		/// Uninstall (4) and Upgrade26OrSooner (8).
		/// </summary>
		public static InstallationModes installationModesVisibility = InstallationModes.Install | InstallationModes.Modify | InstallationModes.Upgrade27OrLater;

		/// <summary>
		/// Passed to every ConfigEntry constructor; the EntryName constants below tell the entries
		/// apart and are what ValidateConfig matches on.
		/// </summary>
		private static readonly string keyBase = "ALRILIX_ELASTICSEARCH_CONFIG";
		private const string ElasticsearchAddress = "ELASTICSEARCH_ADDRESS";
		private const string ElasticsearchUserName = "ELASTICSEARCH_USER_NAME";
		private const string ElasticsearchPassword = "ELASTICSEARCH_PASSWORD";
		private const string ElasticsearchPasswordConfirm = "ELASTICSEARCH_PASSWORD_CONFIRM";
		private const string ElasticsearchExternalAccess = "ELASTICSEARCH_EXTERNAL_ACCESS";
		private const string ElasticsearchCertificateHash = "ELASTICSEARCH_CERTIFICATE_HASH";

		static ElasticsearchConfig()
		{
			// Restarts the ALRILIXCore service; ApplySettingsToProduct catches and logs any
			// exception it throws.
			featureToManualActions.Add(WELVALIA.Constants.Installer.ElasticsearchFeature, () => ServiceUtils.RestartService("ALRILIXCore"));

			#region Config entries instantiation
			// The username must be non-empty, have no leading or trailing space, and pass
			// CheckValidName, which returns null when valid and otherwise the text shown after
			// "Invalid: ".
			entry_Elasticsearch_User_Name = new ConfigEntry(keyBase)
			{
				EntryName = ElasticsearchUserName,
				Feature = Feature,
				AppConfigKey = "ElasticsearchUserName",
				DefaultValue = "",
				Secured = AlrilixConfigKeys.IsSecured("ElasticsearchUserName"),
				Validate = (val) => {
					if (val.Length == 0) return "Please enter a non-empty value";
					if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
					string invalidCharsMessagePart = InputValidations.CheckValidName(val);
					if (invalidCharsMessagePart != null) return "Invalid: " + invalidCharsMessagePart;
					return null;
				},
				ValidateWhenVisible = true,
				InstallationModesVisibility = installationModesVisibility,
				VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { }
			};

			// Unlike the other entries, ApplySettingsToProduct encrypts this one whenever it is
			// non-empty, whatever Secured says.
			entry_Elasticsearch_Password = new ConfigEntry(keyBase)
			{
				EntryName = ElasticsearchPassword,
				Feature = Feature,
				AppConfigKey = "ElasticsearchUserPassword",
				DefaultValue = "",
				Secured = AlrilixConfigKeys.IsSecured("ElasticsearchUserPassword"),
				Validate = (val) => {
					if (val.Length == 0) return "Please enter a non-empty value";
					if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
					return null;
				},
				ValidateWhenVisible = true,
				InstallationModesVisibility = installationModesVisibility,
				VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { }
			};

			// Has no AppConfigKey, so ApplySettingsToProduct never writes it; ValidateConfig runs
			// only its CompareValidation against the password, not its Validate.
			entry_Elasticsearch_Password_Confirm = new ConfigEntry(keyBase)
			{
				EntryName = ElasticsearchPasswordConfirm,
				Feature = Feature,
				DefaultValue = "",
				Secured = true,
				Validate = (val) => {
					if (val.Length == 0) return "Please enter a non-empty value";
					if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
					return null;
				},
				CompareValidation = (val1, val2) => {
					// Any nonzero result, as for "abc" against "abd", reports a mismatch.
					if (string.Compare(val1, val2) != 0) return "Passwords do not match";
					return null;
				},
				ValidateWhenVisible = true,
				InstallationModesVisibility = installationModesVisibility,
				VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { } // does not have to be set to prereq
			};

			// Only the exact strings "0" and "1" pass, and the empty default fails, so a visible
			// entry forces a choice when the status is Needed or a username was entered.
			entry_Elasticsearch_External_Access = new ConfigEntry(keyBase)
			{
				EntryName = ElasticsearchExternalAccess,
				Feature = Feature,
				AppConfigKey = "ElasticsearchExternalAccess",
				DefaultValue = "",
				Secured = AlrilixConfigKeys.IsSecured("ElasticsearchExternalAccess"),
				Validate = (val) => {
					if (val != "0" && val != "1") return "This value must be either 0 or 1";
					return null;
				},
				ValidateWhenVisible = true,
				InstallationModesVisibility = installationModesVisibility,
				VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { } // does not have to be set to prereq
			};

			// Sets no InstallationModesVisibility, so whether entriesForFeatures keeps it depends
			// on that property's default in ConfigEntry.
			entry_Elasticsearch_Certificate_Hash = new ConfigEntry(keyBase)
			{
				EntryName = ElasticsearchCertificateHash,
				Feature = Feature,
				AppConfigKey = "ElasticsearchCertificateHash",
				DefaultValue = "",
				Secured = false,
				Validate = (val) => {
					// ValidateWhenVisible is false, so ValidateConfig skips this entry while it is
					// empty; a non-empty value is checked only for edge spaces.
					if (val != "" && (InputValidations.HasStartEndWhitespace(val))) return "Cannot start/end with a space";
					return null;
				},
				ValidateWhenVisible = false,
				VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { } // does not have to be set to prereq
			};

			entry_Elasticsearch_Address = new ConfigEntry(keyBase)
			{
				EntryName = ElasticsearchAddress,
				Feature = Feature,
				AppConfigKey = "ElasticsearchAddress",
				DefaultValue = "",
				Secured = false,
				Validate = (val) => {
					// Same rule as the certificate hash: an empty value is allowed and skipped by
					// ValidateConfig.
					if (val != "" && (InputValidations.HasStartEndWhitespace(val))) return "Cannot start/end with a space";
					return null;
				},
				ValidateWhenVisible = false,
				InstallationModesVisibility = installationModesVisibility,
				VisibleOnModifyOnlyWhenAdding = false,
				SetToPrereq = (val, currentlyConfiguredVal) => { }
			};

			entries.Add(entry_Elasticsearch_User_Name);
			entries.Add(entry_Elasticsearch_Password);
			entries.Add(entry_Elasticsearch_Password_Confirm);
			entries.Add(entry_Elasticsearch_External_Access);
			entries.Add(entry_Elasticsearch_Certificate_Hash);
			entries.Add(entry_Elasticsearch_Address);
			#endregion
		}

		/// <summary>Return the default values of the config entries for the features installed</summary>
		public static Dictionary<ConfigEntry, string> GetConfigFromProductForFeatures(List<string> features, InstallationModes installationMode)
		{
			// Every value is the entry's DefaultValue, which is empty for all six entries; the
			// result is empty when features lacks the Elasticsearch feature.
			var config = new Dictionary<ConfigEntry, string>();
			Logger.Trace("Loading Elasticsearch config for features");
			foreach (var entry in entriesForFeatures(features, installationMode))
			{
				Logger.Trace("Elasticsearch config entry: {0}", entry.EntryName);
				Logger.Trace("Using default value: {0} = {1}", entry.EntryName, entry.Secured ? "***" : entry.DefaultValue);
				config.Add(entry, entry.DefaultValue);
			}
			return config;
		}

		/// <summary>Apply the setting to the product config file</summary>
		public static void ApplySettingsToProduct(Dictionary<ConfigEntry, string> config, List<string> features, List<string> featuresCurrentlyPresent, string configFilePath,
			InstallationModes installationMode, IntegrationMode integrationMode, string installerUser)
		{
			GetConfigFromProductForFeatures(features, installationMode);

			Logger.Trace("Setting config to Elasticsearch");
			// Returns before touching the file when the Elasticsearch feature is not among the
			// features being applied.
			if (!features.Contains(Feature)) return;

			Logger.Trace("Modifying Elasticsearch config file");
			var appConfig = new AppConfig(configFilePath, readOnly: true);
			// Permissions are set only when the file was newly created; an existing file's
			// permissions are not touched here.
			if (appConfig.CreateIfNotExists())
			{
				Logger.Trace("Config file: {0} was created, setting permisions.", configFilePath);
				ConfigHelper.GetConfigFilePermissions(integrationMode, installerUser, true).Update(configFilePath);
			}

			foreach (var entry in entriesForFeatures(features, installationMode))
			{
				if (entry.Feature != Feature) continue;
				Logger.Trace("Elasticsearch config entry: {0}", entry.EntryName);

				// Throws KeyNotFoundException if config lacks an entry that entriesForFeatures
				// returns, so config must be built for the same features and installation mode.
				var entryValue = config[entry];
				var appConfigKey = entry.AppConfigKey;

				if (!String.IsNullOrEmpty(appConfigKey))
				{
					Logger.Trace("Configuring product based on Elasticsearch config entry: {0} = {1} (exe path: {2}, app config key: {3})",
						entry.EntryName, entry.Secured ? "***" : entryValue, configFilePath, appConfigKey);

					if (entry == entry_Elasticsearch_Password)
					{
						if (entryValue.Length > 0)
							appConfig.Set(appConfigKey, CryptoHelper.EncryptStringToStringWithIV_Aes(entryValue));
						else
							appConfig.Set(appConfigKey, "");
					}
					else
					{
						// Other entries are encrypted only when Secured, and an empty value is
						// written as an empty string either way.
						if (entryValue.Length > 0)
							appConfig.Set(appConfigKey, entry.Secured ? CryptoHelper.EncryptStringToStringWithIV_Aes(entryValue) : entryValue);
						else // do not encrypt empty values
							appConfig.Set(appConfigKey, entryValue);
					}
				}
			}

			// Save app config and run manual actions
			if (appConfig.WasChanged())
			{
				// Saving happens only when some Set changed a value, so an unchanged config also
				// skips the manual action below.
				appConfig.Save();

				// The manual action runs only if the feature was present before this run, so a
				// first install saves the file without a restart.
				if (featuresCurrentlyPresent.Contains(Feature))
				{
					Logger.Trace("Running manual actions for feature {0}", Feature);
					try
					{
						Action actionToDoForV3;
						if (featureToManualActions.TryGetValue(Feature, out actionToDoForV3)) actionToDoForV3();
						Logger.Trace("Manual actions for feature ran successfully: {0}", Feature);
					}
					catch (Exception ex) { Logger.Warn(ex, "Error while running manual actions for feature: {0}.", Feature); }
				}
			}
		}

		/// <summary>Return a dictionary containing the error messages of all config fields that had an invalid input. Return an empty dictionary if all fields are valid</summary>
		public static Dictionary<ConfigEntry, string> ValidateConfig(Dictionary<ConfigEntry, string> config,
			ElasticsearchConfigStatus elasticsearchConfigStatus)
		{
			Logger.Trace("Validating Elasticsearch config");

			var messages = new Dictionary<ConfigEntry, string>();
			// Stays false when the username entry is skipped below, for instance because it is
			// hidden.
			bool usernameEntered = false;
			foreach (var kvp in config)
			{
				Logger.Trace("Elasticsearch config entry: {0}", kvp.Key.EntryName);
				// && binds tighter than ||: an entry is skipped when it is validated regardless of
				// visibility and is empty, or when it is validated only while visible and is
				// hidden.
				if (!kvp.Key.ValidateWhenVisible && String.IsNullOrEmpty(kvp.Value) || (kvp.Key.ValidateWhenVisible && !kvp.Key.Visible)) continue;
				if (kvp.Key.EntryName == ElasticsearchUserName)
				{
					usernameEntered = !string.IsNullOrWhiteSpace(kvp.Value);
				}

				if (kvp.Key.EntryName == ElasticsearchPasswordConfirm)
				{
					// FirstOrDefault on a dictionary returns a pair with a null Key when nothing
					// matches, which skips the comparison.
					var passwordConfigEntry = config.FirstOrDefault(w => w.Key.EntryName == ElasticsearchPassword);
					if (passwordConfigEntry.Key != null)
					{
						var message = kvp.Key.CompareValidation(kvp.Value, passwordConfigEntry.Value);
						if (message != null)
						{
							Logger.Trace("Invalid value for {0}: {1}", kvp.Key.EntryName, kvp.Key.Secured ? "***" : kvp.Value);
							messages.Add(kvp.Key, message);
						}
					}
				}
				else
				{
					var message = kvp.Key.Validate(kvp.Value);
					if (message != null)
					{
						Logger.Trace("Invalid value for {0}: {1}", kvp.Key.EntryName, kvp.Key.Secured ? "***" : kvp.Value);
						messages.Add(kvp.Key, message);
					}

				}
			}

			//no validation errors when the config is not needed,
			//or when it is optional and the username is empty
			if (elasticsearchConfigStatus == ElasticsearchConfigStatus.None ||
				(elasticsearchConfigStatus == ElasticsearchConfigStatus.Optional && !usernameEntered))
			{
				// With status None every message is dropped; with Optional, messages are dropped
				// only when no username was entered, so an empty username plus an external access
				// of "2" still returns an empty dictionary.
				return new Dictionary<ConfigEntry, string>();
			}
			return messages;
		}

		/// <summary>Fix wrong inputs</summary>
		public static void FixConfig(Dictionary<ConfigEntry, string> config)
		{
			Logger.Trace("Fixing Elasticsearch config");
			// Corrections are gathered first because changing a Dictionary while enumerating it
			// can throw.
			var toCorrect = new Dictionary<ConfigEntry, string>();
			foreach (var kvp in config)
			{
				Logger.Trace("Elasticsearch config entry: {0}", kvp.Key.EntryName);
				// Empty values are kept even where Validate would reject them, so an empty
				// required field is left for ValidateConfig to report.
				if (String.IsNullOrEmpty(kvp.Value)) continue;
				if (kvp.Key.Validate(kvp.Value) != null)
				{
					Logger.Trace("Correcting value for {0}: {1} => {2}", kvp.Key.EntryName, kvp.Key.Secured ? "***" : kvp.Value, kvp.Key.Secured ? "***" : kvp.Key.DefaultValue);
					// An invalid value is reset to DefaultValue, so an external access of "2"
					// becomes ""; the confirmation entry is checked here with Validate, not
					// against the password.
					toCorrect.Add(kvp.Key, kvp.Key.DefaultValue);
				}
			}
			foreach (var kvp in toCorrect)
				config[kvp.Key] = kvp.Value;
		}


		/// <summary>Configure prereqs based on config values and currently configured chosen options(If an option is unchanged, it should not be configured to a prereq)
		/// </summary>
		/// <param name="config">Enitre config(all config keys and values in it)</param>
		/// <param name="currentlyConfiguredConfig">Values currently configured in the product for the same config keys</param>
		public static void ConfigurePrereqs(Dictionary<ConfigEntry, string> config, Dictionary<ConfigEntry, string> currentlyConfiguredConfig)
		{
			Logger.Trace("Configuring prereqs based on Elasticsearch config");
			foreach (var kvp in config)
			{
				Logger.Trace("Elasticsearch config entry: {0}", kvp.Key.EntryName);
				Logger.Trace("Configuring prereqs based on Elasticsearch config entry: {0} = {1}", kvp.Key.EntryName, kvp.Key.Secured ? "***" : kvp.Value);

				// Throws KeyNotFoundException unless currentlyConfiguredConfig holds every key in
				// config.
				string currentlyConfiguredValue = currentlyConfiguredConfig[kvp.Key];
				Logger.Trace("Currently configured in product: {0} = {1}", kvp.Key.EntryName, kvp.Key.Secured ? "***" : currentlyConfiguredValue);

				//set ConfigEntry to prereq if necessary
				kvp.Key.SetToPrereq(kvp.Value, currentlyConfiguredValue);
			}
		}


		/// <summary>
		/// Returns nothing unless features holds the Elasticsearch feature. Otherwise it keeps the
		/// entries whose visibility is All or shares a bit with the mode: 19 &amp; Modify(2) = 2
		/// keeps them, and 19 &amp; Uninstall(4) = 0 drops them. The result is a lazy Where over
		/// the shared entries list.
		/// </summary>
		public static IEnumerable<ConfigEntry> entriesForFeatures(List<string> features, InstallationModes installationMode)
		{
			return !features.Contains(Feature) ? new List<ConfigEntry>() : entries.Where(entry => entry.InstallationModesVisibility == InstallationModes.All || (entry.InstallationModesVisibility & installationMode) != 0);
		}
	}
}
