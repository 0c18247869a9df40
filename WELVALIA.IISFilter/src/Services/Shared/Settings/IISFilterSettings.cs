/*
 * Persists per-environment IIS filter settings as one JSON-serialized dictionary, keyed by
 * settings key, under a single setting of the IIS filter scope. Every read deserializes the stored
 * text afresh, so callers get a new dictionary each time. Changes reach storage only through
 * SaveEnvironmentSettings, which serializes a whole dictionary and overwrites the stored value.
 * Single-entry updates therefore read, modify and write the full dictionary, and a wipe writes an
 * empty one after recording an audit event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Logging;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Services.Shared.Settings
{
    public class IISFilterSettings
    {
        private readonly ISettingsService _settingsService;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly string Scope = StringEnums.GetStringValue(ComponentType.IISFilter);
        private const string EnvironmentsKey = "iis_filter_environments";

        /// <summary>
        /// Returns a new dictionary on each access: deserialized from the stored JSON when the
        /// setting exists, or empty when it does not. Nothing is cached, so edits to a returned
        /// dictionary are lost unless that dictionary is saved.
        /// </summary>
        private Dictionary<string, IISFilterEnvironmentSettings> InternalEnvironmentSettings
        {
            get
            {
                var settingString = GetSetting(EnvironmentsKey);
                if (settingString.HasValue)
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, IISFilterEnvironmentSettings>>(settingString.Value);
                }

                Logger.Trace("No environment settings found, creating empty dictionary");
                return new Dictionary<string, IISFilterEnvironmentSettings>();
            }
        }

        /// <summary>
        /// Assigning replaces the whole stored dictionary. Changing the dictionary returned by the
        /// getter does not persist, so callers must assign it back.
        /// </summary>
        public Dictionary<string, IISFilterEnvironmentSettings> EnvironmentSettings
        {
            get
            {
                return InternalEnvironmentSettings;
            }

            set
            {
                SaveEnvironmentSettings(value);
            }
        }

        public IISFilterEnvironmentSettings GetEnvironmentSettings(string settingsKey)
        {
            IISFilterEnvironmentSettings settings;
            if (!InternalEnvironmentSettings.TryGetValue(settingsKey, out settings))
            {
                return null;
            }

            return settings;
        }

        public void SetEnvironmentSettings(string settingsKey, IISFilterEnvironmentSettings environmentSettings)
        {
            // Read-modify-write: an existing key is overwritten, a new key is added, and every
            // other entry is saved back unchanged.
            var copy = InternalEnvironmentSettings;
            copy[settingsKey] = environmentSettings;
            SaveEnvironmentSettings(copy);
        }

        public void PermanentlyWipeAllEnvironmentSettings(bool yesImSure)
        {
            // Does nothing unless the caller passes true. On true, the audit entry is written
            // before the empty dictionary is saved.
            if (yesImSure)
            {
                Logger.Trace("Resetting IIS Filter settings for all environments.");
                AuditLog.AuditEvent(AuditEvent.SettingChanged, "IISFilter Settings (wipe)", EventLogEntryType.Information, AuditCategory.CoreConfig);
                SaveEnvironmentSettings(new Dictionary<string, IISFilterEnvironmentSettings>());
            }
        }

        private void SaveEnvironmentSettings(Dictionary<string, IISFilterEnvironmentSettings> environmentSettings)
        {
            Logger.Trace("Saving IIS Filter Environment Settings");
            var settingString = JsonConvert.SerializeObject(environmentSettings);
            SetSetting(EnvironmentsKey, settingString);
        }

        private Option<string> GetSetting(string key)
        {
            return Option.Create(_settingsService.GetSetting(Scope, key))
                .Map(x => x.Value);
        }

        private void SetSetting(string key, string value)
        {
            _settingsService.SetSetting(Scope, key, value);
        }

        public IISFilterSettings(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }
    }

    [Serializable]
    public class IISFilterEnvironmentSettings
    {
        public string Name { get; set; }
        public string EnvironmentKey { get; set; }
        public string SettingsKey { get; set; }
        public string MachineName { get; set; }
        public byte[] HashSecret { get; set; }
        public bool AllowNon2FAUsers { get; set; }
        public bool Enabled { get; set; }
        public string ApplicationVersion { get; set; }
    }
}
