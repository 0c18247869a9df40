/*
 * Stores and maintains registration records for one component type in a settings provider, each
 * record keyed by a settings key and holding the machine name in flat and structured form, enabled
 * and 2FA flags, a FIDO origin, component state and application version. Methods that need an
 * existing record read it through GetMachineData, which throws when it is missing, while
 * FindBySettingsKey and GetComponent return null instead. UpdateIfNeeded and SetSettings compare
 * incoming values with the stored record, deep-copy it via CacheUtils.WillBeModified_DeepCopy at
 * the first field to write, edit the copy and save it once at the end. Listing, lookup and
 * statistics map stored records to API shapes through ToComponentInfoWithSettings,
 * ToComponentSettings and GetName.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Core.Services.ComponentRegistration.Data;
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Services.ComponentRegistration
{
    public class ComponentRegistration_Generic_WithSettings : IComponentRegistration
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// Passed with the key to every provider call, and also used for FIDO origin selection,
        /// statistics and the audit event data.
        /// </summary>
        private readonly string _componentType;

        public ComponentRegistration_Generic_WithSettings(ISettingsProvider settingsProvider, string componentType)
        {
            _settingsProvider = settingsProvider;
            _componentType = componentType;
        }

        /// <summary>
        /// Persisted form of one registration, written and read whole through the settings
        /// provider.
        /// </summary>
        [Serializable]
        public class GenericMachineSettingsSerializable_WithSettings
        {
            /// <summary>
            /// Serialized under the JSON name "MachineName" rather than the property name; GetName
            /// falls back to it only when MachineName_Structured is null.
            /// </summary>
            [JsonProperty(PropertyName = "MachineName")]
            public string MachineName_Old { get; set; }

            public MachineNameSerializable MachineName_Structured { get; set; }

            public bool AllowNon2FaUsers { get; set; }

            public bool Enabled { get; set; }

            public string FidoOrigin { get; set; }

            /// <summary>
            /// A public field, not a property; Newtonsoft.Json serializes public fields by default,
            /// so it is persisted with the other members.
            /// </summary>
            public Data.ComponentStateSerializable ComponentState;

            public string ApplicationVersion { get; set; }

            /// <summary>
            /// Newtonsoft.Json calls this constructor before setting the values it finds, so a
            /// stored record lacking these two flags reads them as true.
            /// </summary>
            public GenericMachineSettingsSerializable_WithSettings()
            {
                Enabled = true;
                AllowNon2FaUsers = true;
            }
        }

        /// <summary>
        /// Throws WelvaliaItemNotFoundException instead of returning null, so callers that must act
        /// on an existing entry fail fast; FindBySettingsKey and GetComponent check for null
        /// themselves.
        /// </summary>
        private GenericMachineSettingsSerializable_WithSettings GetMachineData(string settingsKey)
        {
            GenericMachineSettingsSerializable_WithSettings data =
                _settingsProvider.GetComponent<GenericMachineSettingsSerializable_WithSettings>(settingsKey, _componentType);
            if (data == null)
            {
                throw WelvaliaItemNotFoundException.Create("Generic component", settingsKey);
            }

            return data;
        }

        /// <summary>
        /// Writes the whole record under the key; no field-level merge happens here.
        /// </summary>
        private void SetMachineData(string settingsKey, GenericMachineSettingsSerializable_WithSettings machineData)
        {
            _settingsProvider.SetComponent(settingsKey, _componentType, machineData);
        }

        /// <summary>
        /// Returns the key itself when a record exists and null otherwise, without throwing as
        /// GetMachineData would.
        /// </summary>
        public string FindBySettingsKey(string settingsKey)
        {
            if (_settingsProvider.GetComponent<GenericMachineSettingsSerializable_WithSettings>(settingsKey, _componentType) != null)
            {
                return settingsKey;
            }
            return null;
        }

        /// <summary>
        /// Returns true only when a changed record was written; the name, component state and
        /// application version are checked in turn against the stored record.
        /// </summary>
        public bool UpdateIfNeeded(string foundSettingsKey, Security.MachineName machineName, ComponentState componentState, Dictionary<string, string> additionalParams)
        {
            var longTermMachineData = GetMachineData(foundSettingsKey);
            // Null until the first difference is found; changes go to a deep copy rather than to
            // the object the provider returned.
            GenericMachineSettingsSerializable_WithSettings workMachineData = null;

            // i.e. are there some changes that need to be saved, or it's OK?
            MachineNameSerializable machineNameSerializable = Conversions.MachineNameToSerializable(machineName);
            // A null structured name always counts as a change, so a record holding only the flat
            // name gets both forms written. Because the comparison ignores case, renaming "PC1" to
            // "pc1" is not saved.
            if (longTermMachineData.MachineName_Structured == null || !machineNameSerializable.EqualsIgnoreCase(longTermMachineData.MachineName_Structured))
            {
                Logger.Trace("Machine name different, updating for settings key {0}: from {1} to {2}", foundSettingsKey, GetName(longTermMachineData), machineName.CreateText());
                if (workMachineData == null)
                {
                    workMachineData = CacheUtils.WillBeModified_DeepCopy(longTermMachineData);
                }
                // Both forms are updated together so GetName and the "MachineName" JSON value stay
                // in agreement.
                workMachineData.MachineName_Old = machineName.CreateText();
                workMachineData.MachineName_Structured = machineNameSerializable;
            }
            if (componentState != null)
            {
                // The stored state is handed to the conversion as well and the result is compared
                // with it by Equals; a null componentState skips this block and keeps the stored
                // state.
                Data.ComponentStateSerializable componentStateSerializable = Conversions.ComponentStateToSerializable(componentState, longTermMachineData.ComponentState);
                if (!componentStateSerializable.Equals(longTermMachineData.ComponentState))
                {
                    if (workMachineData == null)
                    {
                        workMachineData = CacheUtils.WillBeModified_DeepCopy(longTermMachineData);
                    }
                    workMachineData.ComponentState = componentStateSerializable;
                }
            }
            string applicationVersion;
            // Only the "ApplicationVersion" entry is read; a null dictionary or a missing key
            // leaves the stored version. The comparison is case-sensitive, and a null stored
            // version counts as different.
            if (additionalParams != null && additionalParams.TryGetValue("ApplicationVersion", out applicationVersion))
            {
                if (!applicationVersion.Equals(longTermMachineData.ApplicationVersion))
                {
                    if (workMachineData == null)
                    {
                        workMachineData = CacheUtils.WillBeModified_DeepCopy(longTermMachineData);
                    }
                    workMachineData.ApplicationVersion = applicationVersion;
                }
            }

            // A single write covers every change found above.
            if (workMachineData != null)
            {
                SetMachineData(foundSettingsKey, workMachineData);
            }

            return workMachineData != null;
        }

        /// <summary>
        /// Reads under the old key first, which throws if there is no record, then removes it and
        /// writes the same object under the new key; reading after the removal would find nothing.
        /// </summary>
        public string ConvertToNewSettingsKey(string foundSettingsKey, string settingsKey)
        {
            var machineData = GetMachineData(foundSettingsKey);
            _settingsProvider.RemoveComponent(foundSettingsKey, _componentType);
            SetMachineData(settingsKey, machineData);
            return settingsKey;
        }

        /// <summary>
        /// Creates a fresh record with both flags true and no FIDO origin, so ToComponentSettings
        /// passes null to SelectFidoOrigin until SetSettings stores one. The component state is
        /// converted with no previous state.
        /// </summary>
        public string RegisterNew(string settingsKey, Security.MachineName machineName, Dictionary<string, string> additionalParams,
            ComponentState componentState)
        {
            var structured = Conversions.MachineNameToSerializable(machineName);

            string applicationVersion = null;
            if (additionalParams != null)
            {
                additionalParams.TryGetValue("ApplicationVersion", out applicationVersion);
            }

            var machineData = new GenericMachineSettingsSerializable_WithSettings
            {
                MachineName_Old = machineName.CreateText(),
                MachineName_Structured = structured,
                Enabled = true,
                AllowNon2FaUsers = true,
                ComponentState = Conversions.ComponentStateToSerializable(componentState, null),
                ApplicationVersion = applicationVersion,
            };

            SetMachineData(settingsKey, machineData);
            return settingsKey;
        }

        public bool UnregisterBySettingsKey(string settingsKey)
        {
            return _settingsProvider.RemoveComponent(settingsKey, _componentType);
        }

        /// <summary>
        /// Returns the stored record object itself as object, throwing when the key has no record.
        /// </summary>
        public object GetCurrentSettingsRaw(string foundSettingsKey)
        {
            return GetMachineData(foundSettingsKey);
        }

        /// <summary>
        /// Builds a registration with only Settings filled, from the stored record.
        /// </summary>
        WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration IComponentRegistration.GetCurrentSettings(string foundSettingsKey, long? onlyAfterVersion)
        {
            var machineData = GetMachineData(foundSettingsKey);

            return new WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration
            {
                Settings = ToComponentSettings(machineData)
            };
        }

        public int? GetHighestSeenCompatibility(string foundSettingsKey)
        {
            // Null when the record has no component state; throws when there is no record.
            return GetMachineData(foundSettingsKey).ComponentState?.HighestSeenCompatibility;
        }

        public List<ComponentInfoWithSettings> GetComponents()
        {
            var result = new List<ComponentInfoWithSettings>();

            // The provider calls the callback once per stored record of this type, and the list
            // follows the provider's order.
            _settingsProvider.GetComponents<GenericMachineSettingsSerializable_WithSettings>(_componentType,
                (componentId, machineData) => { result.Add(ToComponentInfoWithSettings(componentId, machineData)); });

            return result;
        }

        public ComponentInfoWithSettings GetComponent(string foundSettingsKey)
        {
            // Queries the provider directly instead of GetMachineData, so a missing record yields
            // null.
            var machineData = _settingsProvider.GetComponent<GenericMachineSettingsSerializable_WithSettings>(foundSettingsKey, _componentType);
            if (machineData == null)
            {
                return null;
            }

            return ToComponentInfoWithSettings(foundSettingsKey, machineData);
        }

        private ComponentInfoWithSettings ToComponentInfoWithSettings(string componentId, GenericMachineSettingsSerializable_WithSettings machineData)
        {
            var pairing = new ComponentInfoWithSettings();
            pairing.Info = new ComponentInfo();
            // The key shown to callers is the settings key the record is stored under.
            pairing.Info.Key = componentId;
            pairing.Info.Name = GetName(machineData);

            pairing.Settings = ToComponentSettings(machineData);
            return pairing;
        }

        /// <summary>
        /// The stored FidoOrigin, which may be null, is not returned as is; SelectFidoOrigin
        /// decides the value from it, the component type and the provider.
        /// </summary>
        private ComponentSettings ToComponentSettings(GenericMachineSettingsSerializable_WithSettings machineData)
        {
            return new ComponentSettings
            {
                Enabled = machineData.Enabled,
                AllowNon2FaUsers = machineData.AllowNon2FaUsers,
                FidoOrigin = FidoOriginUtils.SelectFidoOrigin(_componentType, machineData.FidoOrigin, _settingsProvider)
            };
        }

        /// <summary>
        /// A null setting means leave unchanged. Each non-null one is copied and logged with old
        /// and new value, even when both are equal. For example, Enabled false with the other two
        /// null writes Enabled false and logs Enabled true to false.
        /// </summary>
        public void SetSettings(ComponentWithSettings component)
        {
            var longTermMachineData = GetMachineData(component.Info.Key);

            DetailForAuditLog detail = new DetailForAuditLog();
            GenericMachineSettingsSerializable_WithSettings workMachineData = null;

            if (component.Settings.Enabled != null)
            {
                detail.Add("Enabled", longTermMachineData.Enabled, component.Settings.Enabled.Value);
                if (workMachineData == null)
                {
                    workMachineData = CacheUtils.WillBeModified_DeepCopy(longTermMachineData);
                }
                workMachineData.Enabled = component.Settings.Enabled.Value;
            }
            if (component.Settings.AllowNon2FaUsers != null)
            {
                detail.Add("AllowNon2FAUsers", longTermMachineData.AllowNon2FaUsers, component.Settings.AllowNon2FaUsers.Value);
                if (workMachineData == null)
                {
                    workMachineData = CacheUtils.WillBeModified_DeepCopy(longTermMachineData);
                }
                workMachineData.AllowNon2FaUsers = component.Settings.AllowNon2FaUsers.Value;
            }
            if (component.Settings.FidoOrigin != null)
            {
                // Throws before anything is written, so Enabled or AllowNon2FaUsers given in the
                // same call are not saved either.
                if (!FidoOriginUtils.FidoOriginManualSettingSupported(_componentType))
                {
                    throw new WelvaliaException("Cannot set FIDO origin for component type: " + _componentType);
                }
                detail.Add("FidoOrigin", longTermMachineData.FidoOrigin, component.Settings.FidoOrigin);
                if (workMachineData == null)
                {
                    workMachineData = CacheUtils.WillBeModified_DeepCopy(longTermMachineData);
                }
                workMachineData.FidoOrigin = component.Settings.FidoOrigin;
            }

            if (workMachineData != null)
            {
                // Built from the stored record's name, which SetSettings never changes.
                var componentInfo = $"{GetName(longTermMachineData)} ({_componentType})";
                SetMachineData(component.Info.Key, workMachineData);
                if (detail.HasEntries())
                {
                    Logger.Info("The component '{0}' settings were successfully updated.", componentInfo);
                    AuditLog.AuditEvent(AuditEvent.SetComponentSetting, componentInfo, System.Diagnostics.EventLogEntryType.SuccessAudit, null,
                        AuditReason.NoReason, detail.CreateDetail(),
                        new ReportEventDataSerializable()
                            .AddComponent(_componentType, component.Info.Key, GetName(longTermMachineData)));
                }
            }
        }

        public int GetCount()
        {
            return _settingsProvider.GetComponentCount<GenericMachineSettingsSerializable_WithSettings>(_componentType);
        }

        /// <summary>
        /// Prefers the structured name, converted back and rendered with CreateText; otherwise
        /// returns the flat name, which may be null.
        /// </summary>
        private static string GetName(GenericMachineSettingsSerializable_WithSettings settings)
        {
            if (settings.MachineName_Structured != null)
            {
                var machineName = Conversions.MachineNameFromSerializable(settings.MachineName_Structured);
                Logger.Trace("Structured name found");
                Logger.Trace("Structured name found: {0}", machineName.CreateText());
                return machineName.CreateText();
            }
            Logger.Trace("Old name found");
            Logger.Trace("Old name found: {0}", settings.MachineName_Old);
            return settings.MachineName_Old;
        }

        /// <summary>
        /// Each stored record of this type adds one sample with its state, name, classic-type flag,
        /// list limit, 2FA flag and version.
        /// </summary>
        public ComponentTypeStatistics GetStatistics(int? listsLimit)
        {
            StatisticsCollector statistics = new StatisticsCollector();
            _settingsProvider.GetComponents<GenericMachineSettingsSerializable_WithSettings>(_componentType,
                (componentId, machineData) =>
                {
                    statistics.AddSample(machineData.ComponentState, GetName(machineData),
                        _componentType.IsClassicComponentType(), listsLimit, machineData.AllowNon2FaUsers, machineData.ApplicationVersion, null);
                });

            return statistics.GetResult();
        }

        public void IncrementVersion(string settingsKey)
        {
        }
    }
}
