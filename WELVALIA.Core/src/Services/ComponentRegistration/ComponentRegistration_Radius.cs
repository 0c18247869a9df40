/*
 * Keeps one registration record per RADIUS server component under the fixed type "radius" through
 * ISettingsProvider, using the same register, check-in, move and read flow as the IIS filter
 * registration. Each RADIUS record also stores its own SettingsKey and a Version. The Version
 * rises on every stored check-in change and on IncrementVersion, and GetCurrentSettings returns
 * null to a caller that already holds that version or a later one. The returned settings list
 * RADIUS clients read from the provider by settings key. Edits read the stored record, change the
 * object returned by CacheUtils.WillBeModified_DeepCopy and write it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Settings;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Core.Services.ComponentRegistration.Data;
using WELVALIA.Core.Services.ComponentRegistration.Utils;

namespace WELVALIA.Core.Services.ComponentRegistration
{
    internal class ComponentRegistration_Radius : IComponentRegistration
    {
        private readonly ISettingsProvider _settingsProvider;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ComponentRegistration_Radius(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// Throws WelvaliaItemNotFoundException rather than returning null when no record exists
        /// for the key.
        /// </summary>
        private RadiusSettingsAccess.RadiusServerSettingsSerializable GetMachineData(string settingsKey)
        {
            RadiusSettingsAccess.RadiusServerSettingsSerializable machineData = _settingsProvider.GetComponent<RadiusSettingsAccess.RadiusServerSettingsSerializable>(settingsKey, "radius");
            if(machineData == null)
            {
                throw WelvaliaItemNotFoundException.Create("RADIUS component", settingsKey);
            }

            return machineData;
        }

        private void SetMachineData(string settingsKey, RadiusSettingsAccess.RadiusServerSettingsSerializable machineData)
        {
            _settingsProvider.SetComponent(settingsKey, "radius", machineData);
        }


        /////// Interface methods

        public string FindBySettingsKey(string settingsKey)
        {
            RadiusSettingsAccess.RadiusServerSettingsSerializable machineData = _settingsProvider.GetComponent<RadiusSettingsAccess.RadiusServerSettingsSerializable>(settingsKey, "radius");
            if (machineData != null)
            {
                // Returns the key stored inside the record, not the key used to look it up.
                // ConvertToNewSettingsKey keeps the two equal when a record moves.
                return machineData.SettingsKey;
            }

            return null;
        }

        /// <summary>
        /// Runs the same checks as the IIS version and writes once when any of them fires. The
        /// checks are: a record with no structured name, a name that differs beyond letter case, a
        /// changed non-null state, or a different reported application version. Here the text name
        /// is stored in HostName_Old.
        /// </summary>
        public bool UpdateIfNeeded(string foundSettingsKey, MachineName machineName, ComponentState componentState, Dictionary<string, string> additionalParams)
        {
            RadiusSettingsAccess.RadiusServerSettingsSerializable machineData = GetMachineData(foundSettingsKey);
            RadiusSettingsAccess.RadiusServerSettingsSerializable modifiedMachineData = null;

            MachineNameSerializable machineNameConverted = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.MachineNameToSerializable(machineName);
            if ((machineData.MachineName_Structured == null) 
                || !machineNameConverted.EqualsIgnoreCase(machineData.MachineName_Structured))
            {
                Logger.Trace("Machine name different, updating for settings key {0}: from {1} to {2}", 
                    foundSettingsKey,
                    GetName(machineData),
                    machineName.CreateText());
                if (modifiedMachineData == null)
                    modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                modifiedMachineData.HostName_Old = machineName.CreateText();
                modifiedMachineData.MachineName_Structured = machineNameConverted;
            }

            if (componentState != null)
            {
                ComponentStateSerializable componentStateConverted = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.ComponentStateToSerializable(componentState, machineData.ComponentState);
                if(!componentStateConverted.Equals(machineData.ComponentState))
                {
                    if (modifiedMachineData == null)
                        modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                    modifiedMachineData.ComponentState = componentStateConverted;
                }
            }

            string appVersion;
            if (additionalParams != null && additionalParams.TryGetValue("ApplicationVersion", out appVersion)
                && (!appVersion.Equals(machineData.ApplicationVersion)))
            {
                if (modifiedMachineData == null)
                    modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                modifiedMachineData.ApplicationVersion = appVersion;
            }

            if (modifiedMachineData != null)
            {
                // Version rises by one per stored check-in, however many fields changed. A caller
                // that polls GetCurrentSettings with its last seen version therefore receives the
                // update.
                modifiedMachineData.Version++;
                SetMachineData(foundSettingsKey, modifiedMachineData);
            }

            return (modifiedMachineData != null);
        }



        /// <summary>
        /// Moves the record to settingsKey and rewrites the inner SettingsKey on the copy. This
        /// keeps FindBySettingsKey and ToComponentInfoWithSettings reporting the new key.
        /// </summary>
        public string ConvertToNewSettingsKey(string foundSettingsKey, string settingsKey)
        {
            //NOTE: no need to check settings key equality

            RadiusSettingsAccess.RadiusServerSettingsSerializable machineData = GetMachineData(foundSettingsKey);

            machineData = CacheUtils.WillBeModified_DeepCopy(machineData);
            machineData.SettingsKey = settingsKey;

            _settingsProvider.RemoveComponent(foundSettingsKey, "radius");

            SetMachineData(settingsKey, machineData);
            return settingsKey;
        }

        /// <summary>
        /// Unlike the IIS registration, additionalParams is optional here. When it is null or lacks
        /// "ApplicationVersion", the version is stored as null. The record starts with an empty
        /// client list, and the initializer sets no Version.
        /// </summary>
        public string RegisterNew(string settingsKey, MachineName machineName, Dictionary<string, string> additionalParams, ComponentState componentState)
        {
            MachineNameSerializable machineNameConverted = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.MachineNameToSerializable(machineName);
            string appVersion = null;
            if (additionalParams != null)
            {
                additionalParams.TryGetValue("ApplicationVersion", out appVersion);
            }

            RadiusSettingsAccess.RadiusServerSettingsSerializable newMachineData = new RadiusSettingsAccess.RadiusServerSettingsSerializable()
            {
                Clients = new List<RadiusSettingsAccess.RadiusClientSettingsSerializable>(),
                SettingsKey = settingsKey,
                HostName_Old = machineName.CreateText(),
                MachineName_Structured = machineNameConverted,
                ComponentState = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.ComponentStateToSerializable(componentState, null),
                ApplicationVersion = appVersion
            };
            SetMachineData(settingsKey, newMachineData);
            return settingsKey;
        }

        public bool UnregisterBySettingsKey(string settingsKey)
        {
            return _settingsProvider.RemoveComponent(settingsKey, "radius");
        }

        public object GetCurrentSettingsRaw(string foundSettingsKey)
        {
            return GetMachineData(foundSettingsKey);
        }

        public WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration GetCurrentSettings(string foundSettingsKey, long? onlyAfterVersion)
        {
            RadiusSettingsAccess.RadiusServerSettingsSerializable machineData = GetMachineData(foundSettingsKey);

            // Returns null when the caller already holds the current version. Example: a stored
            // Version of 5 with onlyAfterVersion 5 or 6 gives null, while 4 or no value gives the
            // full result.
            if ((onlyAfterVersion.HasValue) && (machineData.Version <= (long)onlyAfterVersion))
            {
                return null;
            }

            //NOTE: no components for radius in WebAppKey yet

            WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration res = new WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration();
            res.Version = machineData.Version;
            res.RadiusClients = new List<RadiusClientSettings>();
            // Clients are read through GetRadiusClientList for this key rather than from the
            // record's Clients list, and each one is converted separately.
            var radiusClients = _settingsProvider.GetRadiusClientList(foundSettingsKey);
            foreach (RadiusSettingsAccess.RadiusClientSettingsSerializable radiusClient in radiusClients)
            {
                res.RadiusClients.Add(RadiusSettingsAccess.FromSerializable(radiusClient));
            }

            return res;
        }
        /// <summary>
        /// Returns null when the record has no component state, and throws for a missing record.
        /// </summary>
        public int? GetHighestSeenCompatibility(string foundSettingsKey)
        {
            RadiusSettingsAccess.RadiusServerSettingsSerializable machineData = GetMachineData(foundSettingsKey);
            return machineData.ComponentState?.HighestSeenCompatibility;
        }

        public List<ComponentInfoWithSettings> GetComponents()
        {
            List<ComponentInfoWithSettings> components = new List<ComponentInfoWithSettings>();
            _settingsProvider.GetComponents<RadiusSettingsAccess.RadiusServerSettingsSerializable>("radius", (componentId, machineData) =>
            {
                components.Add(ToComponentInfoWithSettings(componentId, machineData));
            }
            );

            return components;
        }

        /// <summary>
        /// Returns null for a missing record instead of throwing.
        /// </summary>
        public ComponentInfoWithSettings GetComponent(string foundSettingsKey)
        {
            RadiusSettingsAccess.RadiusServerSettingsSerializable machineData = _settingsProvider.GetComponent<RadiusSettingsAccess.RadiusServerSettingsSerializable>(foundSettingsKey, "radius");
            if (machineData == null)
                return null;
            return ToComponentInfoWithSettings(foundSettingsKey, machineData);
        }

        /// <summary>
        /// The key comes from the record's own SettingsKey, and componentId is not read. Settings
        /// is a ComponentSettings with nothing set.
        /// </summary>
        private static ComponentInfoWithSettings ToComponentInfoWithSettings(string componentId, RadiusSettingsAccess.RadiusServerSettingsSerializable machineData)
        {
            ComponentInfoWithSettings res = new ComponentInfoWithSettings();
            res.Info = new ComponentInfo();
            res.Info.Key = machineData.SettingsKey;
            res.Info.Name = GetName(machineData);
            res.Settings = new ComponentSettings();
            return res;
        }

        public void SetSettings(ComponentWithSettings component)
        {
        }

        public int GetCount()
        {
            return _settingsProvider.GetComponentCount<RadiusSettingsAccess.RadiusServerSettingsSerializable>("radius");
        }

        /// <summary>
        /// Uses the structured machine name when one is present, and otherwise returns
        /// HostName_Old.
        /// </summary>
        private static string GetName(RadiusSettingsAccess.RadiusServerSettingsSerializable settings)
        {
            if (settings.MachineName_Structured != null)
            {
                MachineName machineName = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.MachineNameFromSerializable(settings.MachineName_Structured);
                Logger.Trace("Structured name found");
                Logger.Trace("Structured name found: {0}", machineName.CreateText());
                return machineName.CreateText();
            }
            Logger.Trace("Old name found");
            Logger.Trace("Old name found: {0}", settings.HostName_Old);
            return settings.HostName_Old;
        }

        /// <summary>
        /// Reads each server's client list inside the callback. The non-2FA flag passed to the
        /// sample is true when at least one client allows non-2FA users, and false when none does
        /// or the list is empty.
        /// </summary>
        public ComponentTypeStatistics GetStatistics(int? listsLimit)
        {
            StatisticsCollector statistics = new StatisticsCollector();
            _settingsProvider.GetComponents<RadiusSettingsAccess.RadiusServerSettingsSerializable>("radius", (componentId, machineData) =>
            {
                bool allowNon2FAIpAddressesDefined = _settingsProvider.GetRadiusClientList(componentId).Any(x => x.AllowNon2FaUsers);
                statistics.AddSample(machineData.ComponentState, GetName(machineData), true, listsLimit, allowNon2FAIpAddressesDefined, machineData.ApplicationVersion);
            }
            );

            return statistics.GetResult();
        }

        /// <summary>
        /// Raises the stored Version by one and changes nothing else. The next GetCurrentSettings
        /// call made with the previous version then returns data again instead of null.
        /// </summary>
        public void IncrementVersion(string settingsKey)
        {
            RadiusSettingsAccess.RadiusServerSettingsSerializable machineData = GetMachineData(settingsKey);
            machineData = CacheUtils.WillBeModified_DeepCopy(machineData);
            machineData.Version++;
            SetMachineData(settingsKey, machineData);
        }
    }
}
