/*
 * Defines the fixed set of computer-level settings that the installer reads from a config file and
 * writes back to it, each with its own validation and prerequisite callback. The static
 * constructor builds the entries once and adds them to the shared entries list, whose order every
 * method follows. A typical flow starts by loading current values with GetConfigForComputer. It
 * then checks edits with ValidateConfig or resets bad ones with FixConfig, and passes them to
 * prerequisites through ConfigurePrereqs. ApplyConfigToComputer writes only changed values, or
 * values that still have to be stored encrypted. Secured values are decrypted on read and
 * encrypted on write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using WELVALIA.Services.Interfaces;
using WELVALIA.Constants;
using NLog;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Config;
using System.IO;
using WELVALIA.Utilities;
using WELVALIA.Installer.Shared.Prerequisites;

namespace WELVALIA.Installer.Shared
{
	/// <summary>
	/// Class for storing computer configuration entries in the config file
	/// </summary>
	public static class ComputerConfig
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Every method below iterates this list, so an entry not added here is never loaded,
		/// validated, written or passed to prerequisites; the list order is also the order of
		/// loading and writing.
		/// </summary>
		public static List<ConfigEntry> entries = new List<ConfigEntry>();

		public static ConfigEntry entry_Integration_Mode;
		public static ConfigEntry entry_Authentication_Server_Access;
		public static ConfigEntry entry_Authentication_Server_Address_Primary;
		public static ConfigEntry entry_Authentication_Server_Address_Secondary;
		public static ConfigEntry entry_Authentication_Server_Address_Other;

		/// <summary>
		/// Prefix for each entry's session keys; SessionKey for INTEGRATION_MODE becomes
		/// "ALRILIX_COMPUTER_CONFIG_INTEGRATION_MODE".
		/// </summary>
		static readonly string keyBase = "ALRILIX_COMPUTER_CONFIG";
		static ComputerConfig()
		{
			#region Entries

			// Secured is looked up by the same AppConfigKey used in the file, so reading and
			// writing agree on which values are encrypted. This entry's Validate accepts any
			// value.
			entry_Integration_Mode = new ConfigEntry(keyBase) { EntryName = "INTEGRATION_MODE", AppConfigKey = "IntegrationMode", DefaultValue = "", Secured = AlrilixConfigKeys.IsSecured("IntegrationMode"),
				Validate = (val) =>
				{
					return null;
				},
				ValidateWhenVisible = true,
				SetToPrereq = (val, currentlyConfiguredVal) => {
					// A change of integration mode passes no value to the invitation prerequisite;
					// it only resets it.
					PrerequisiteFactory.Get<Prerequisites.VerifyInvitationPrereq>().Reset();
				},
			};
			entry_Authentication_Server_Access = new ConfigEntry(keyBase) { EntryName = "AUTHENTICATION_SERVER_ACCESS", AppConfigKey = "AuthenticationServerAccess", DefaultValue = "", Secured = AlrilixConfigKeys.IsSecured("AuthenticationServerAccess"),
				Validate = (val) =>
				{
					// Empty fails here, but FixConfig skips empty values, so an empty access value
					// survives fixing and is reported only by ValidateConfig while the entry is
					// visible.
					if (val.Length == 0) return "Please enter a non-empty value";
					if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
					return null;
				},
				ValidateWhenVisible = true,
				SetToPrereq = (val, currentlyConfiguredVal) => {
					// The value is handed over before Reset, so the reset prerequisite works with
					// the new invitation.
					PrerequisiteFactory.Get<Prerequisites.VerifyInvitationPrereq>().SetInvitation(val);
					PrerequisiteFactory.Get<Prerequisites.VerifyInvitationPrereq>().Reset();
                },
			};
			// Unlike the access value, an empty address passes; only leading or trailing
			// whitespace is rejected.
			entry_Authentication_Server_Address_Primary = new ConfigEntry(keyBase) { EntryName = "AUTHENTICATION_SERVER_ADDRESS", AppConfigKey = "AuthenticationServerAddress", DefaultValue = "", Secured = AlrilixConfigKeys.IsSecured("AuthenticationServerAddress"),
				Validate = (val) =>
				{
					if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
					return null;
				},
				ValidateWhenVisible = true,
				SetToPrereq = (val, currentlyConfiguredVal) => {
					PrerequisiteFactory.Get<Prerequisites.VerifyInvitationPrereq>().SetAutenticationServerAddress_Primary(val);
					PrerequisiteFactory.Get<Prerequisites.VerifyInvitationPrereq>().Reset();
                },
			};
			entry_Authentication_Server_Address_Secondary = new ConfigEntry(keyBase) { EntryName = "AUTHENTICATION_SERVER_ADDRESS_SECONDARY", AppConfigKey = "AuthenticationServerAddress_Secondary", DefaultValue = "", Secured = AlrilixConfigKeys.IsSecured("AuthenticationServerAddress_Secondary"),
				Validate = (val) =>
				{
					if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
					return null;
				},
				ValidateWhenVisible = true,
				SetToPrereq = (val, currentlyConfiguredVal) => {
					PrerequisiteFactory.Get<Prerequisites.VerifyInvitationPrereq>().SetAutenticationServerAddress_Secondary(val);
					PrerequisiteFactory.Get<Prerequisites.VerifyInvitationPrereq>().Reset();
                },
			};
			// Validates like the other addresses, but its SetToPrereq is empty, so
			// ConfigurePrereqs changes no prerequisite for it.
			entry_Authentication_Server_Address_Other = new ConfigEntry(keyBase) { EntryName = "AUTHENTICATION_SERVER_ADDRESS_OTHER", AppConfigKey = "AuthenticationServerAddress_Other", DefaultValue = "", Secured = AlrilixConfigKeys.IsSecured("AuthenticationServerAddress_Other"),
				Validate = (val) =>
				{
					if (InputValidations.HasStartEndWhitespace(val)) return "Cannot start/end with a space";
					return null;
				},
				ValidateWhenVisible = true,
				SetToPrereq = (val, currentlyConfiguredVal) => {
				},
			};

			entries.Add(entry_Integration_Mode);
			entries.Add(entry_Authentication_Server_Access);
			entries.Add(entry_Authentication_Server_Address_Primary);
			entries.Add(entry_Authentication_Server_Address_Secondary);
			entries.Add(entry_Authentication_Server_Address_Other);

			#endregion
		}

		/// <summary>
		/// Returns a value for every entry in entries: the one read from the file when present,
		/// otherwise DefaultValue. If the file lacks AuthenticationServerAddress, that entry maps
		/// to "". ApplyConfigToComputer relies on this completeness when it indexes the result.
		/// </summary>
		public static Dictionary<ConfigEntry, string> GetConfigForComputer(string configFile)
		{
			var normal = new Dictionary<ConfigEntry, string>();

			// A missing file or unreadable keys just leave entries out of this dictionary; the
			// loop below fills them with defaults.
			var computerConfig = GetConfigForComputer_Internal(configFile);
			Logger.Trace("Loading config for computer");
			foreach (ConfigEntry entry in entries)
			{
				Logger.Trace("Computer config entry: {0}", entry.EntryName);

				//Load from appconfig
				string val = null;
				if (!computerConfig.TryGetValue(entry, out val))
				{
                    Logger.Trace("Using default value: {0} = {1}", entry.EntryName, entry.Secured ? "***" : entry.DefaultValue);
					val = entry.DefaultValue;
				}

				// Add cannot collide because each of the five entries appears once in entries and
				// ConfigEntry keys compare by reference.
				normal.Add(entry, val);
			}

			return normal;
		}

		/// <summary>
		/// Reads raw values from the file and returns only the keys that are present, decrypted
		/// when Secured. A missing file gives an empty dictionary instead of an error.
		/// </summary>
		public static Dictionary<ConfigEntry, string> GetConfigForComputer_Internal(string configFilePath)
		{
			Dictionary<ConfigEntry, string> config = new Dictionary<ConfigEntry, string>();
			Logger.Trace("Loading config for computer");
			if (!File.Exists(configFilePath))
			{
				return config;
			}
			Logger.Trace("Getting config from config file: {0}", configFilePath);
			AppConfig appConfig = new AppConfig(configFilePath, false);

			//Load from AppConfig
			foreach (ConfigEntry entry in entries)
			{
				Logger.Trace("Computer config entry: {0}", entry.EntryName);

				string val = null;
				try
				{
					// A read exception is logged and val stays null, so the key counts as absent
					// instead of failing the whole load.
					val = appConfig.GetOrNull(entry.AppConfigKey);
				}
				catch (Exception exc)
				{
					Logger.Error(exc, "Unable to load computer config value");
				}
				if (val != null && entry.Secured) //Decrypt secured fields
				{
					try
					{
						// If decryption throws, DefaultValue is used and still added, so to
						// callers a corrupt secured value looks like a stored default.
						val = CryptoHelper.DecryptStringFromStringWithIV_Aes(val);
					}
					catch (Exception)
					{
						Logger.Trace("Error decrypting value in computer config: {0}, getting default value", entry.EntryName);
						val = entry.DefaultValue; //if error occurred while decrypting, use set the default
					}
				}
				// Null means the key was not found; only found values are added.
				if (val != null)
				{
	                Logger.Trace("Loaded current computer config value: {0} = {1}", entry.EntryName, entry.Secured ? "***" : val);
					config.Add(entry, val);
				}
			}

			return config;
		}

		/// <summary>
		/// Overwrites the appconfig value for the key stored as the value of the config entry
		/// </summary>
		public static void ApplyConfigToComputer(Dictionary<ConfigEntry, string> config, string configFilePath, bool includeServiceAccount, IntegrationMode integrationMode, string installerUser)
		{
			// config must hold a non-null value for every entry in entries, because it is indexed
			// directly and Length is read for secured values; a missing key throws
			// KeyNotFoundException. Current values are reloaded first so that only differences are
			// written.
			Logger.Trace("Applying config to computer, configFilePath={0}, includeServiceAccount={1}, integrationMode={2}, installerUser={3}", configFilePath, includeServiceAccount, integrationMode, installerUser);
			Dictionary<ConfigEntry, string> computerConfig = GetConfigForComputer(configFilePath);
			Logger.Trace("Setting config to computer");
		
			Logger.Trace("Modifying config file: {0}", configFilePath);
			AppConfig appConfig = new AppConfig(configFilePath, false);
			// Permissions are set right after creation and again at the end, after saving.
			if (appConfig.CreateIfNotExists())
			{
				Logger.Trace("Config file: {0} was created, setting permisions.", configFilePath);
				ConfigHelper.GetConfigFilePermissions(integrationMode, installerUser, includeServiceAccount).Update(configFilePath);
			}
			//In this app.config, we apply only changes
			foreach (ConfigEntry entry in entries)
			{
				Logger.Trace("Computer config entry: {0}", entry.EntryName);

				// Skipped when the new value equals the current one and the entry is either not
				// secured or equal to its default. A secured, unchanged, non-default value is
				// written again, encrypted.
				string val = config[entry];
				//Check for any changes
				if (val == computerConfig[entry])
				{
					//If not changed, skip unless a secured value has to be written encrypted
					if (!entry.Secured || entry.DefaultValue == val)
					{
						Logger.Trace("Config entry not changed: {0}", entry.EntryName);
						continue;
					}
					else
					{
						Logger.Trace("Config entry not changed: {0}, but has to be secured.", entry.EntryName);
					}
				}

				string appConfigKey = entry.AppConfigKey;
				// Entries without an AppConfigKey are never written; all five here have one.
				if (!string.IsNullOrEmpty(appConfigKey))
				{
					Logger.Trace("Configuring computer based on computer config entry: {0} = {1} (path: {2}, config key: {3})", entry.EntryName, entry.Secured ? "***" : val, configFilePath, appConfigKey);
					// Empty secured values are stored as plain empty strings; only non-empty ones
					// are encrypted.
					appConfig.Set(appConfigKey, (entry.Secured && val.Length > 0) ? CryptoHelper.EncryptStringToStringWithIV_Aes(val) : val);
				}
			}

			// The file is saved only when WasChanged reports a change, but the permission update
			// below runs either way.
			if (appConfig.WasChanged())
			{
				appConfig.Save();
			}

			ConfigHelper.GetConfigFilePermissions(integrationMode, installerUser, includeServiceAccount).Update(configFilePath);
		}

		public static Dictionary<ConfigEntry, string> ValidateConfig(Dictionary<ConfigEntry, string> config)
		{
			// Returns each failing entry mapped to its error message; an empty map means valid. An
			// entry is checked if it is ValidateWhenVisible and Visible, or if it is not
			// ValidateWhenVisible and its value is non-empty. Every entry here sets
			// ValidateWhenVisible, so hidden entries are skipped. A visible empty access value
			// yields "Please enter a non-empty value".
			Logger.Trace("Validating computer config");
			Dictionary<ConfigEntry, string> invalid = new Dictionary<ConfigEntry, string>();

			foreach (KeyValuePair<ConfigEntry, string> entry in config)
			{
				Logger.Trace("Computer config entry: {0}", entry.Key.EntryName);
				if ((entry.Key.ValidateWhenVisible && entry.Key.Visible) || (!entry.Key.ValidateWhenVisible && !String.IsNullOrEmpty(entry.Value)))
				{
					string error = entry.Key.Validate(entry.Value);
					if (error != null) //Invalid
					{
						Logger.Trace("Invalid value for {0}: {1}", entry.Key.EntryName, entry.Key.Secured ? "***" : entry.Value);
						invalid.Add(entry.Key, error);
					}
				}
			}

			return invalid;
		}

		public static void FixConfig(Dictionary<ConfigEntry, string> config)
		{
			// Replaces, in place, each non-empty value that fails Validate with DefaultValue.
			// Empty values stay as they are, even where Validate would reject them.
			Logger.Trace("Fixing computer config");

			//Reset all empty or invalid values
			Dictionary<ConfigEntry, string> toReset = new Dictionary<ConfigEntry, string>();
			foreach (KeyValuePair<ConfigEntry, string> entry in config)
			{
				Logger.Trace("Computer config entry: {0}", entry.Key.EntryName);
				if (!String.IsNullOrEmpty(entry.Value) && entry.Key.Validate(entry.Value) != null) //Invalid
				{
                    Logger.Trace("Correcting value for {0}: {1} => {2}", entry.Key.EntryName, entry.Key.Secured ? "***" : entry.Value, entry.Key.Secured ? "***" : entry.Key.DefaultValue);
					toReset.Add(entry.Key, entry.Key.DefaultValue);
				}
			}
			// Resets are gathered first and applied after the loop, because changing a Dictionary
			// while enumerating it can invalidate the enumerator.
			foreach (KeyValuePair<ConfigEntry, string> reset in toReset)
			{
				config[reset.Key] = reset.Value;
			}
		}

		public static void ConfigurePrereqs(Dictionary<ConfigEntry, string> config, Dictionary<ConfigEntry, string> currentlyConfiguredConfig)
		{
			// currentlyConfiguredConfig must contain every key of config, or the lookup throws
			// KeyNotFoundException. Each SetToPrereq gets the new value and the current one; for
			// access and address entries the new value goes into VerifyInvitationPrereq, which is
			// then reset.
			Logger.Trace("Configuring prereqs based on product config");
			foreach (KeyValuePair<ConfigEntry, string> entry in config)
			{
				Logger.Trace("Computer config entry: {0}", entry.Key.EntryName);
				Logger.Trace("Configuring prereqs based on computer config entry: {0} = {1}", entry.Key.EntryName, entry.Key.Secured ? "***" : entry.Value);

				string currentValueConfigured = currentlyConfiguredConfig[entry.Key];
				Logger.Trace("Currently configured on computer: {0} = {1}", entry.Key.EntryName, entry.Key.Secured ? "***" : currentValueConfigured);

				entry.Key.SetToPrereq(entry.Value, currentValueConfigured);
			}
		}
	}
}
