/*
 * Two settings wrappers sit over a shared settings accessor: the first keeps per-machine
 * credential provider settings as one JSON dictionary under a single key, and the second keeps
 * global flags and an offline mode as separate string values. Each read calls GetSetting again and
 * this class holds no copy, so machine settings are deserialized afresh on every access. Boolean
 * reads fall back to false, and the offline mode falls back to Cache, when a value is missing or
 * empty. Writes go through SetSetting and replace the whole stored value for their key.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Settings
{
    #region Client Settings
    public class CredentialProviderSettings : CredentialProviderSettingsBase
    {
        /// <summary>
        /// Every machine shares this one key, and the full dictionary is stored as a single JSON
        /// string.
        /// </summary>
        private const string MachinesKey = "credential_provider_machines";
        
        public CredentialProviderSettings(ISettingsAccessor provider, string scope)
            : base(provider, scope)
        {}

        public CredentialProviderMachineSettings GetMachineSettings(string settingsKey)
        {
            CredentialProviderMachineSettings machineSettings;

            // The lookup uses the dictionary key chosen when the settings were saved, not
            // MachineName. A missing key returns null instead of throwing, but a null settingsKey
            // makes Dictionary.TryGetValue throw.
            if (!InternalMachinesSettings.TryGetValue(settingsKey, out machineSettings))
            {
                return null;
            }

            return machineSettings;
        }

        public void SetMachinesSettings(Dictionary<string, CredentialProviderMachineSettings> machinesSettings)
        {
            Logger.Trace("Saving Credential Provider settings for all machines.");

            // The given dictionary replaces everything under MachinesKey, so callers must pass all
            // machines. For example, saving only {"A"} after {"A","B"} was stored drops B.
            var machineSettings = JsonConvert.SerializeObject(machinesSettings);

            SetSetting(MachinesKey, machineSettings);
        }

        public IList<CredentialProviderMachineSettings> MachinesSettingsList
        {
            get
            {
                // The list is sorted by MachineName and rebuilt from freshly deserialized objects
                // on each call. Changing its items is not saved unless they are passed back
                // through SetMachinesSettings with their keys.
                return InternalMachinesSettings.Values.OrderBy(T => T.MachineName).ToList();
            }
        }

        private Dictionary<string, CredentialProviderMachineSettings> InternalMachinesSettings
        {
            get
            {
                Option<string> machinesSettingsJSON = GetSetting(MachinesKey);

                if (machinesSettingsJSON.HasValue)
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, CredentialProviderMachineSettings>>(machinesSettingsJSON.Value);
                }

                Logger.Trace("No Credential Provider machine settings found - creating empty dictionary.");

                // With nothing stored, GetMachineSettings returns null for any key and
                // MachinesSettingsList is empty.
                return new Dictionary<string, CredentialProviderMachineSettings>();
            }
        }
    }
    #endregion

    #region Management Settings

    public class GlobalCredentialProviderSettings : CredentialProviderSettingsBase
    {
        private const string SafeModeEnabledKey = "safe_mode_enabled";
        private const string ScreenLockEnabledKey = "screen_lock_enabled";
        private const string UACEnabledKey = "uac_enabled";
        private const string OfflineModeKey = "offline_mode";
        /// <summary>
        /// The stored key string does not match the property name, and changing it would leave
        /// values already saved under the old key unread.
        /// </summary>
        private const string AllowWithNotPossibleCredentialsKey = "offline_sms_disabled";

        public GlobalCredentialProviderSettings(ISettingsAccessor provider, string scope)
            : base(provider, scope)
        {}

        public CredentialProviderGlobalSettings GetGlobalSettings()
        {
            // Each property reads the store on its own, so building this object makes five
            // separate GetSetting calls.
            return new CredentialProviderGlobalSettings
            {
                SafeModeEnabled = SafeModeEnabled,
                ScreenLockEnabled = ScreenLockEnabled,
                UACEnabled = UACEnabled,
                OfflineMode = OfflineMode,
                AllowWithNotPossibleCredentials = AllowWithNotPossibleCredentials
            };
        }

        public bool SafeModeEnabled
        {
            get
            {
                Option<string> safeModeString = GetSetting(SafeModeEnabledKey);

                bool safeModeBool = false;
                // A missing, empty or unparseable value such as "yes" gives false. bool.TryParse
                // ignores case, so the setter's "True" or "False" round-trips.
                if (safeModeString.HasValue && !string.IsNullOrEmpty(safeModeString.Value) && bool.TryParse(safeModeString.Value, out safeModeBool))
                {
                    return safeModeBool;
                }

                return false;
            }
            set
            {
                // bool.ToString writes "True" or "False", and the getter parses these back.
                SetSetting(SafeModeEnabledKey, value.ToString());
            }
        }

        public bool ScreenLockEnabled
        {
            get
            {
                Option<string> screenLockString = GetSetting(ScreenLockEnabledKey);

                bool screenLockBool = false;
                if (screenLockString.HasValue && !string.IsNullOrEmpty(screenLockString.Value) && bool.TryParse(screenLockString.Value, out screenLockBool))
                {
                    return screenLockBool;
                }

                return false;
            }
            set
            {
                SetSetting(ScreenLockEnabledKey, value.ToString());
            }
        }

        public bool UACEnabled
        {
            get
            {
                Option<string> uacString = GetSetting(UACEnabledKey);

                bool uacBool = false;
                if (uacString.HasValue && !string.IsNullOrEmpty(uacString.Value) && bool.TryParse(uacString.Value, out uacBool))
                {
                    return uacBool;
                }

                return false;
            }
            set
            {
                SetSetting(UACEnabledKey, value.ToString());
            }
        }
        
        public OfflineOTPMode OfflineMode
        {
            get
            {
                Option<string> offlineMode = GetSetting(OfflineModeKey);

                if (offlineMode.HasValue && !string.IsNullOrEmpty(offlineMode.Value))
                {
                    // The setter's StringEnums mapping is used in reverse, so the stored text has
                    // to match a string value defined on OfflineOTPMode.
                    return StringEnums.GetEnumFromStringValue<OfflineOTPMode>(offlineMode.Value);
                }

                // Cache is the default when no value is stored or the stored value is empty.
                return OfflineOTPMode.Cache;
            }
            set
            {
                SetSetting(OfflineModeKey, StringEnums.GetStringValue(value));
            }
        }

        public bool AllowWithNotPossibleCredentials
        {
            get
            {
                Option<string> allowWithNotPossible = GetSetting(AllowWithNotPossibleCredentialsKey);

                bool allowBool = false;
                // This flag follows the same rules as the other booleans: anything missing, empty
                // or unparseable reads as false.
                if (allowWithNotPossible.HasValue && !string.IsNullOrEmpty(allowWithNotPossible.Value) && bool.TryParse(allowWithNotPossible.Value, out allowBool))
                {
                    return allowBool;
                }

                return false;
            }
            set
            {
                // Writing false stores "False" explicitly rather than removing the key.
                SetSetting(AllowWithNotPossibleCredentialsKey, value.ToString());
            }
        }
    }
    #endregion
}
