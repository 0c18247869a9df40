/*
 * Keeps registrations of one component type that has no editable settings, storing a machine name,
 * component state and application version for each key through the settings provider. Every
 * provider call passes the type string given at construction, so one instance serves a single
 * type. Lookups that must succeed go through GetMachineData, which throws a not-found exception,
 * while FindBySettingsKey and GetComponent report absence as null. Changes are made on a deep copy
 * and written back with SetMachineData only when a value differs, and an entry can be moved by
 * reading it, removing it and storing it again under a new key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELVALIA.Core.Services.ComponentRegistration.Data;
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;
using ApiDTOs = WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.Services.ComponentRegistration
{
    public class ComponentRegistration_Generic_WithoutSettings : IComponentRegistration
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// Component type string passed with every provider call; it selects which stored entries
        /// this instance reads, writes, counts and removes.
        /// </summary>
        private readonly string _componentType;

        public ComponentRegistration_Generic_WithoutSettings(ISettingsProvider settingsProvider, string componentType)
        {
            _settingsProvider = settingsProvider;
            this._componentType = componentType;
        }

                /// <summary>
                /// Strict lookup: a missing entry becomes a WelvaliaItemNotFoundException naming
                /// the key, so callers of this helper never receive null.
                /// </summary>
                private GenericMachineSettingsSerializable_WithoutSettings GetMachineData(string settingsKey)
        {
            var machineData = _settingsProvider.GetComponent<GenericMachineSettingsSerializable_WithoutSettings>(settingsKey, _componentType);
            if (machineData == null)
            {
                throw WelvaliaItemNotFoundException.Create("Generic component", settingsKey);
            }
            return machineData;
        }

        private void SetMachineData(string settingsKey, GenericMachineSettingsSerializable_WithoutSettings machineData)
        {
            _settingsProvider.SetComponent(settingsKey, _componentType, machineData);
        }

        /// <summary>
        /// Lenient lookup: returns the same key when an entry exists and null otherwise, without
        /// throwing.
        /// </summary>
        public string FindBySettingsKey(string settingsKey)
        {
            var machineData = _settingsProvider.GetComponent<GenericMachineSettingsSerializable_WithoutSettings>(settingsKey, _componentType);
            return machineData == null ? null : settingsKey;
        }
        
        /// <summary>
        /// Compares the caller's machine name, state and application version with the stored entry
        /// and writes only if at least one differs. The provider's object is not changed in place;
        /// a deep copy is made at the first difference and reused for later ones. Example: name
        /// equal ignoring case, componentState null, stored version "1" and ApplicationVersion "2"
        /// in additionalParams give one copy holding "2", one SetMachineData call and a true
        /// result.
        /// </summary>
        public bool UpdateIfNeeded(string foundSettingsKey, MachineName machineName, ComponentState componentState, Dictionary<string, string> additionalParams)
        {
            var machineData = GetMachineData(foundSettingsKey);
            GenericMachineSettingsSerializable_WithoutSettings machineDataModified = null;

            var machineNameSerialized = Data.Conversions.MachineNameToSerializable(machineName);
            // Names are compared ignoring case, so a name differing only in letter case does not
            // trigger a write.
            if (!machineNameSerialized.EqualsIgnoreCase(machineData.MachineName_Structured))
            {
                Logger.Trace("Machine name different, updating for settings key {0}: from {1} to {2}", foundSettingsKey, Data.Conversions.MachineNameFromSerializable(machineData.MachineName_Structured).CreateText(), machineName.CreateText());

                if (machineDataModified == null)
                    machineDataModified = CacheUtils.WillBeModified_DeepCopy(machineData);
                machineDataModified.MachineName_Structured = machineNameSerialized;
            }

            // A null state means the caller reports none, and the stored state is kept as it is.
            if (componentState != null)
            {
                // The stored state is handed to the conversion, and the result is compared with it
                // through Equals to decide whether a write is needed.
                var componentStateSerialized = Data.Conversions.ComponentStateToSerializable(componentState, machineData.ComponentState);
                if (!componentStateSerialized.Equals(machineData.ComponentState))
                {
                    if (machineDataModified == null)
                        machineDataModified = CacheUtils.WillBeModified_DeepCopy(machineData);
                    machineDataModified.ComponentState = componentStateSerialized;
                }
            }
            
            string applicationVersion;
            // Only an ApplicationVersion entry that is present and differs from the stored value
            // counts; a null dictionary or a missing entry leaves the version untouched.
            if (additionalParams != null && additionalParams.TryGetValue("ApplicationVersion", out applicationVersion) && !applicationVersion.Equals(machineData.ApplicationVersion))
            {
                if (machineDataModified == null)
                    machineDataModified = CacheUtils.WillBeModified_DeepCopy(machineData);
                machineDataModified.ApplicationVersion = applicationVersion;
            }
            
            // Update if needed
            if (machineDataModified != null)
            {
                SetMachineData(foundSettingsKey, machineDataModified);
            }

            // True exactly when a modified copy was written back.
            return machineDataModified != null;
        }
        
        /// <summary>
        /// Reads the data first, so a missing old key throws before anything is removed; then the
        /// old entry is deleted and the same object is stored under settingsKey.
        /// </summary>
        public string ConvertToNewSettingsKey(string foundSettingsKey, string settingsKey)
        {
            var machineData = GetMachineData(foundSettingsKey);
            _settingsProvider.RemoveComponent(foundSettingsKey, _componentType);
            SetMachineData(settingsKey, machineData);
            return settingsKey;
        }


        /// <summary>
        /// Builds a fresh entry from the arguments; the state conversion gets null because no
        /// earlier state exists, and ApplicationVersion stays null when the dictionary or its entry
        /// is missing.
        /// </summary>
        public string RegisterNew(string settingsKey, MachineName machineName, Dictionary<string, string> additionalParams, ComponentState componentState)
        {
            var machineNameSerialized = Data.Conversions.MachineNameToSerializable(machineName);
            
            string applicationVersion = null;
            if (additionalParams != null)
            {
                additionalParams.TryGetValue("ApplicationVersion", out applicationVersion);
            }

            var fullSettings = new GenericMachineSettingsSerializable_WithoutSettings
            {
                MachineName_Structured = machineNameSerialized,
                ComponentState = ComponentRegistration.Data.Conversions.ComponentStateToSerializable(componentState, null),
                ApplicationVersion = applicationVersion
            };

            SetMachineData(settingsKey, fullSettings);

            return settingsKey;
        }

        public bool UnregisterBySettingsKey(string settingsKey)
        {
            return _settingsProvider.RemoveComponent(settingsKey, _componentType);
        }
        
        /// <summary>
        /// Returns the stored object itself, and throws for an unknown key.
        /// </summary>
        public object GetCurrentSettingsRaw(string foundSettingsKey)
        {
            return GetMachineData(foundSettingsKey);
        }

        ApiDTOs.ComponentRegistration IComponentRegistration.GetCurrentSettings(string foundSettingsKey, long? onlyAfterVersion)
        {
            // This lookup throws for an unknown key; otherwise a newly constructed registration is
            // returned.
            var machineData = GetMachineData(foundSettingsKey);
            return new ApiDTOs.ComponentRegistration();
        }

        public int? GetHighestSeenCompatibility(string foundSettingsKey)
        {
            // Throws for an unknown key, but yields null when the entry has no stored state
            // because of the null-conditional access.
            return GetMachineData(foundSettingsKey).ComponentState?.HighestSeenCompatibility;
        }

        public List<ComponentInfoWithSettings> GetComponents()
        {
            var result = new List<ComponentInfoWithSettings>();
            // The provider invokes the callback for each stored entry of this type, and entries
            // are appended in the order the callbacks arrive.
            _settingsProvider.GetComponents<GenericMachineSettingsSerializable_WithoutSettings>(_componentType, (componentId, machineData) =>
            {
                result.Add(ToComponentInfoWithSettings(componentId, machineData));
            });
            return result;
        }

        public ComponentInfoWithSettings GetComponent(string foundSettingsKey)
        {
            // Unlike GetMachineData, an unknown key returns null here instead of throwing.
            var machineData = _settingsProvider.GetComponent<GenericMachineSettingsSerializable_WithoutSettings>(foundSettingsKey, _componentType);
            if (machineData == null)
                return null;
            return ToComponentInfoWithSettings(foundSettingsKey, machineData);
        }

        /// <summary>
        /// Fills only Info, with the key and the machine name as text; Settings is left unset
        /// because this type has none.
        /// </summary>
        private static ComponentInfoWithSettings ToComponentInfoWithSettings(string componentId, GenericMachineSettingsSerializable_WithoutSettings machineData)
        {
            var result = new ComponentInfoWithSettings();
            result.Info = new ComponentInfo();
            result.Info.Key = componentId;
            result.Info.Name = Data.Conversions.MachineNameFromSerializable(machineData.MachineName_Structured).CreateText();
            return result;
        }

        public void SetSettings(ComponentWithSettings component)
        {
            // Always throws, since entries of this type carry no settings to change.
            throw new Exception($"Component type {_componentType} does not support settings");
        }

        public int GetCount()
        {
            return _settingsProvider.GetComponentCount<GenericMachineSettingsSerializable_WithoutSettings>(_componentType);
        }

        public ApiDTOs.ComponentTypeStatistics GetStatistics(int? listsLimit)
        {
            var statistics = new StatisticsCollector();
            _settingsProvider.GetComponents<GenericMachineSettingsSerializable_WithoutSettings>(_componentType, (componentId, machineData) =>
            {
                // Each entry adds one sample with its state, name text, application version,
                // whether the type counts as classic, and listsLimit.
                statistics.AddSample(machineData.ComponentState, Data.Conversions.MachineNameFromSerializable(machineData.MachineName_Structured).CreateText(), DefaultComponentTypesConversions.IsClassicComponentType(_componentType), listsLimit, false, machineData.ApplicationVersion);
            });
            return statistics.GetResult();
        }
        
        /// <summary>
        /// Entries of this type hold no version field, so there is nothing to increment and the
        /// method does nothing.
        /// </summary>
        public void IncrementVersion(string settingsKey)
        {
        }

        #region GenericMachineSettingsSerializable_WithoutSettings
        /// <summary>
        /// Stored shape of one entry; ComponentState is a public field, while the other two members
        /// are properties.
        /// </summary>
        [Serializable]
        public class GenericMachineSettingsSerializable_WithoutSettings
        {
            public ComponentStateSerializable ComponentState;
            public MachineNameSerializable MachineName_Structured { get; set; }
            public string ApplicationVersion { get; set; }
        }
        #endregion
    }
}
