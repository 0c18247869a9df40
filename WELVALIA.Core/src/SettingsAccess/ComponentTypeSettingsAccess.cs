/*
 * Reads and updates the stored settings of a component type and converts between the stored form
 * and the API form. Both the read and the write paths start from GetComponentTypeSettingsInternal,
 * which fetches the provider's object, passes it through the cache utility and fills defaults
 * according to the component type's entry in ComponentTypesRepository. SetComponentTypeSettings
 * merges only the values the caller supplied into that object under a lock. It records each
 * supplied value in an audit detail, saves the whole object and writes an audit event when
 * anything was recorded.
 */
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Newtonsoft.Json;
using NLog;
using System;
using System.Diagnostics;
using System.Linq;

namespace WELVALIA.Core.SettingsAccess
{
    public class ComponentTypeSettingsAccess
    {
        #region "Variables"
        /// <summary>
        /// Static, so one lock serializes the read-modify-write in SetComponentTypeSettings across
        /// every instance of this class.
        /// </summary>
        private static readonly object lockObj = new object();
        private readonly ISettingsProvider _settingsProvider;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion
        /// <summary>
        /// Stored form of the settings. The whitelist fields are nullable because EnsureDefaults
        /// sets them to null for component types without whitelist support.
        /// </summary>
        public class ComponentTypeSettingsSerializable
        {
            public bool? WhitelistEnabled { get; set; }
            public bool? PerComponentTypeWhitelistEnabled { get; set; }
            public string PerComponentTypeWhitelistIpList { get; set; }
            public LocalLoginSettingsSerializable LocalLoginSettings { get; set; }
        }
        /// <summary>
        /// Unlike the API form, these fields are not nullable, so a stored section always holds a
        /// complete set of values.
        /// </summary>
        public class LocalLoginSettingsSerializable
        {
            public bool SafeModeEnabled { get; set; }
            public bool ScreenLockEnabled { get; set; }
            public bool UACEnabled { get; set; }
            public OfflineOTPMode OfflineMode { get; set; }
            public bool AllowWithNotPossibleCredentials { get; set; }
            /// <summary>
            /// A section created by EnsureDefaults starts with 20 here, false for every flag and
            /// the enum's default value.
            /// </summary>
            public int OfflineOtpsCountSetting { get; set; } = 20;
        }
        #region "Constructor"
        public ComponentTypeSettingsAccess(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }
        #endregion
        /// <summary>
        /// Has no lock, so a read can run while SetComponentTypeSettings is in progress. It returns
        /// values from the defaulted stored object.
        /// </summary>
        public ComponentTypeSettings GetComponentTypeSettings(string componentType)
        {
            var settings = GetComponentTypeSettingsInternal(componentType);

            var result = new ComponentTypeSettings()
            {
                WhitelistEnabled = settings.WhitelistEnabled,
                PerComponentTypeWhitelistEnabled = settings.PerComponentTypeWhitelistEnabled,
                PerComponentTypeWhitelistIpList = settings.PerComponentTypeWhitelistIpList,
            };

            // After EnsureDefaults this is non-null exactly when the component type has local
            // login settings, so the API result leaves the section unset for other types.
            if (settings.LocalLoginSettings != null)
            {
                result.LocalLoginSettings = new LocalLoginSettings()
                {
                    SafeModeEnabled = settings.LocalLoginSettings.SafeModeEnabled,
                    ScreenLockEnabled = settings.LocalLoginSettings.ScreenLockEnabled,
                    UACEnabled = settings.LocalLoginSettings.UACEnabled,
                    OfflineMode = settings.LocalLoginSettings.OfflineMode,
                    AllowWithNotPossibleCredentials = settings.LocalLoginSettings.AllowWithNotPossibleCredentials,
                    OfflineOtpsCountSetting = settings.LocalLoginSettings.OfflineOtpsCountSetting,
                };
            }

            return result;
        }

        /// <summary>
        /// Applies a partial update: a null field in the request leaves the stored value as it is.
        /// Whitelist fields are ignored for types without whitelist support, and the local login
        /// section is ignored for types without local login settings.
        /// </summary>
        public void SetComponentTypeSettings(string componentType, ComponentTypeSettings settings)
        {
            {
                // The lock keeps two concurrent updates from each reading the same old object and
                // overwriting one another's changes.
                lock (lockObj)
                {
                    // An unknown componentType already throws here, because EnsureDefaults calls
                    // Single on the repository.
                    var currentSettings = GetComponentTypeSettingsInternal(componentType);
                    var logHelper = new DetailForAuditLog();

                    // Single throws unless exactly one repository entry has this key.
                    var ct = ComponentTypesRepository.Get().Single(x => x.Key == componentType);
                    if (ct.SupportsWhitelist)
                    {
                        // Each supplied value is added to the audit detail together with the
                        // current value before it is assigned. For example, stored false and a
                        // request of true give one entry, and only that field changes.
                        if (settings.WhitelistEnabled.HasValue)
                        {
                            logHelper.Add("WhitelistEnabled", currentSettings.WhitelistEnabled, settings.WhitelistEnabled, null);
                            currentSettings.WhitelistEnabled = settings.WhitelistEnabled.Value;
                        }
                        if (settings.PerComponentTypeWhitelistEnabled.HasValue)
                        {
                            logHelper.Add("PerComponentTypeWhitelistEnabled", currentSettings.PerComponentTypeWhitelistEnabled, settings.PerComponentTypeWhitelistEnabled, null);
                            currentSettings.PerComponentTypeWhitelistEnabled = settings.PerComponentTypeWhitelistEnabled.Value;
                        }
                        if (settings.PerComponentTypeWhitelistIpList != null)
                        {
                            logHelper.Add("PerComponentTypeWhitelistIpList", currentSettings.PerComponentTypeWhitelistIpList, settings.PerComponentTypeWhitelistIpList, null);
                            currentSettings.PerComponentTypeWhitelistIpList = settings.PerComponentTypeWhitelistIpList;
                        }
                    }

                    // currentSettings.LocalLoginSettings is non-null in this branch because
                    // EnsureDefaults created it for types with local login settings.
                    if (ct.HasLocalLoginSettings && settings.LocalLoginSettings != null)
                    {
                        if (settings.LocalLoginSettings.SafeModeEnabled.HasValue)
                        {
                            logHelper.Add("LocalLoginSettings.SafeModeEnabled", currentSettings.LocalLoginSettings.SafeModeEnabled, settings.LocalLoginSettings.SafeModeEnabled, null);
                            currentSettings.LocalLoginSettings.SafeModeEnabled = settings.LocalLoginSettings.SafeModeEnabled.Value;
                        }
                        if (settings.LocalLoginSettings.ScreenLockEnabled.HasValue)
                        {
                            logHelper.Add("LocalLoginSettings.ScreenLockEnabled", currentSettings.LocalLoginSettings.ScreenLockEnabled, settings.LocalLoginSettings.ScreenLockEnabled, null);
                            currentSettings.LocalLoginSettings.ScreenLockEnabled = settings.LocalLoginSettings.ScreenLockEnabled.Value;
                        }
                        if (settings.LocalLoginSettings.UACEnabled.HasValue)
                        {
                            logHelper.Add("LocalLoginSettings.UACEnabled", currentSettings.LocalLoginSettings.UACEnabled, settings.LocalLoginSettings.UACEnabled, null);
                            currentSettings.LocalLoginSettings.UACEnabled = settings.LocalLoginSettings.UACEnabled.Value;
                        }
                        // OfflineMode is nullable in the request, but the stored field is not, so
                        // only a supplied value replaces it.
                        if (settings.LocalLoginSettings.OfflineMode.HasValue)
                        {
                            logHelper.Add("LocalLoginSettings.OfflineMode", currentSettings.LocalLoginSettings.OfflineMode, settings.LocalLoginSettings.OfflineMode, null);
                            currentSettings.LocalLoginSettings.OfflineMode = settings.LocalLoginSettings.OfflineMode.Value;
                        }
                        if (settings.LocalLoginSettings.AllowWithNotPossibleCredentials.HasValue)
                        {
                            logHelper.Add("LocalLoginSettings.AllowWithNotPossibleCredentials", currentSettings.LocalLoginSettings.AllowWithNotPossibleCredentials, settings.LocalLoginSettings.AllowWithNotPossibleCredentials, null);
                            currentSettings.LocalLoginSettings.AllowWithNotPossibleCredentials = settings.LocalLoginSettings.AllowWithNotPossibleCredentials.Value;
                        }
                        if (settings.LocalLoginSettings.OfflineOtpsCountSetting.HasValue)
                        {
                            logHelper.Add("LocalLoginSettings.OfflineOtpsCountSetting", currentSettings.LocalLoginSettings.OfflineOtpsCountSetting, settings.LocalLoginSettings.OfflineOtpsCountSetting, null);
                            currentSettings.LocalLoginSettings.OfflineOtpsCountSetting = settings.LocalLoginSettings.OfflineOtpsCountSetting.Value;
                        }
                    }

                    // True when at least one supplied field was recorded above.
                    var oldSettingsChanged = logHelper.HasEntries();

                    var ctKey = componentType;
                    // The object is saved even when nothing was recorded, so defaults filled in by
                    // EnsureDefaults are persisted by a request that carries no values.
                    _settingsProvider.SetComponentTypeSettings(componentType, currentSettings);

                    // Info log and audit event are written only when the detail has entries. The
                    // audit entry carries the key and the detail built from the recorded old and
                    // new values.
                    if (oldSettingsChanged)
                    {
                        Logger.Info("Component type settings of '{0}' were successfully updated.", ctKey);
                        AuditLog.AuditEvent(AuditEvent.SetComponentTypeSettings, ctKey, EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, logHelper.CreateDetail(), null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an object the callers go on to modify. A missing stored entry yields a new,
        /// empty object, and either way defaults are applied before it is returned.
        /// </summary>
        private ComponentTypeSettingsSerializable GetComponentTypeSettingsInternal(string componentType)
        {
            ComponentTypeSettingsSerializable settings = _settingsProvider.GetComponentTypeSettings(componentType);
            if (settings == null)
            {
                settings = new ComponentTypeSettingsSerializable();
            }
            else
            {
                // Passed through WillBeModified_DeepCopy before EnsureDefaults and
                // SetComponentTypeSettings change its fields.
                settings = CacheUtils.WillBeModified_DeepCopy(settings);
            }
            EnsureDefaults(componentType, settings);

            return settings;
        }

        /// <summary>
        /// Makes the object match what the component type supports. Applicable sections get
        /// defaults, and sections that do not apply are cleared, which also discards any stored
        /// values there.
        /// </summary>
        private void EnsureDefaults(string componentType, ComponentTypeSettingsSerializable settings)
        {
            // Also throws for a key that is not in the repository exactly once.
            if (ComponentTypesRepository.Get().Single(x => x.Key == componentType).SupportsWhitelist)
            {
                if (!settings.WhitelistEnabled.HasValue)
                {
                    settings.WhitelistEnabled = false;
                }
                if (!settings.PerComponentTypeWhitelistEnabled.HasValue)
                {
                    settings.PerComponentTypeWhitelistEnabled = false;
                }
                if (settings.PerComponentTypeWhitelistIpList == null)
                {
                    // A missing IP list becomes an empty string, not null, so readers of a
                    // whitelist-capable type get a string.
                    settings.PerComponentTypeWhitelistIpList = "";
                }
            }
            else
            {
                // For types without whitelist support all three fields become null, whatever was
                // stored.
                settings.WhitelistEnabled = null;
                settings.PerComponentTypeWhitelistEnabled = null;
                settings.PerComponentTypeWhitelistIpList = null;
            }

            if (ComponentTypesRepository.Get().Single(x => x.Key == componentType).HasLocalLoginSettings)
            {
                if (settings.LocalLoginSettings == null)
                {
                    // A new section takes the initializer values of
                    // LocalLoginSettingsSerializable, including an OfflineOtpsCountSetting of 20.
                    settings.LocalLoginSettings = new LocalLoginSettingsSerializable();
                }
            }
            else
            {
                // Dropping the section here is what makes GetComponentTypeSettings return no local
                // login settings for such types.
                settings.LocalLoginSettings = null;
            }
        }
    }
}
