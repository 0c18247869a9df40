/*
 * Stores and maintains registration records for IIS filter components of one component type, kept
 * through ISettingsProvider under a settings key and the type string given to the constructor.
 * RegisterNew creates a record with a 64-byte hash secret; OWA and ECP registrations under the
 * same key take the other's secret when one is already stored. Later check-ins run UpdateIfNeeded,
 * which writes only when the machine name, component state or application version differ from what
 * is stored. Each edit reads the stored record, changes the object returned by
 * CacheUtils.WillBeModified_DeepCopy on the first difference, and writes that object back once.
 * Read methods map records to API DTOs, and SetSettings applies admin changes, audits them and
 * derives a new hash secret when the solution key changes.
 */
using WELVALIA.Core.Services.ComponentRegistration.Data;
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;

namespace WELVALIA.Core.Services.ComponentRegistration
{
    public class ComponentRegistration_IISFilter : IComponentRegistration
    {
        /// <summary>
        /// Persisted shape of one IIS filter record. MachineName_Old is written to JSON under the
        /// name "MachineName" next to the structured form, and GetName prefers
        /// MachineName_Structured over it. In this class HashSecret is set at registration and
        /// replaced only when SetSettings resolves a different SolutionKey.
        /// </summary>
        [System.Serializable]
        public class IISFilterEnvironmentSettingsSerializable
        {
            public string Name { get; set; }
            public string EnvironmentKey { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = "MachineName")]
            public string MachineName_Old { get; set; }
            public MachineNameSerializable MachineName_Structured { get; set; }
            public byte[] HashSecret { get; set; }

            public string SolutionKey { get; set; }

            public bool AllowNon2FAUsers { get; set; }

            public bool Enabled { get; set; }
            public string ApplicationVersion { get; set; }

            /// <summary>
            /// A public field rather than a property. It can be null, and
            /// GetHighestSeenCompatibility then returns null through the ?. operator.
            /// </summary>
            public ComponentStateSerializable ComponentState;

            public string FidoOrigin { get; set; }

            public IISFilterEnvironmentSettingsSerializable()
            {
            }
        }

        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// The type string is the second part of every provider lookup in this class. RegisterNew
        /// compares it against "iis_owa" and "iis_owa_ctrl_panel", and ToComponentSettings,
        /// SetSettings and GetCurrentEnvironmentKey use it to look up type-specific rules.
        /// </summary>
        private string _componentType;
        /// <summary>
        /// Salt key name passed to SensitiveDataHasher when a solution hash secret is derived.
        /// </summary>
        private const string CommonHashSecretSaltKey = "common_hash_secret_salt";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The lock is static, so it covers every instance in the process. RegisterNew holds it
        /// while it reads the sibling OWA or ECP record and writes its own. Two registrations of
        /// the same key in this process therefore cannot both miss each other's secret and each
        /// generate a different one.
        /// </summary>
        private static object _lockForOwaEcpSecretSharing = new Object();

        public ComponentRegistration_IISFilter(ISettingsProvider settingsProvider, string componentType)
        {
            _settingsProvider = settingsProvider;
            _componentType = componentType;
        }

        /// <summary>
        /// Throws WelvaliaItemNotFoundException instead of returning null, so callers can use the
        /// result directly. FindBySettingsKey and GetComponent call the provider themselves because
        /// for them a missing record is a normal result.
        /// </summary>
        private IISFilterEnvironmentSettingsSerializable GetMachineData(string settingsKey)
        {
            IISFilterEnvironmentSettingsSerializable machineData = _settingsProvider.GetComponent<IISFilterEnvironmentSettingsSerializable>(settingsKey, _componentType);
            if (machineData == null)
            {
                throw WelvaliaItemNotFoundException.Create("IISFilter component", settingsKey);
            }

            return machineData;
        }


        private void SetMachineData(string settingsKey, IISFilterEnvironmentSettingsSerializable machineData)
        {
            _settingsProvider.SetComponent(settingsKey, _componentType, machineData);
        }

        /////// Interface methods

        public string FindBySettingsKey(string settingsKey)
        {
            // Returns the key it was given when a record exists, and null otherwise; the key is
            // not read from the record.
            IISFilterEnvironmentSettingsSerializable foundOrNull = _settingsProvider.GetComponent<IISFilterEnvironmentSettingsSerializable>(settingsKey, _componentType);
            if (foundOrNull != null)
            {
                return settingsKey;
            }

            return null;
        }

        /// <summary>
        /// Returns true only when something was written. modifiedMachineData stays null until the
        /// first difference is found and is created once at that point. Every later check adds to
        /// the same object, so all changes go out in a single SetMachineData call, while the
        /// comparisons keep reading machineData.
        /// </summary>
        public bool UpdateIfNeeded(string foundSettingsKey, MachineName machineName, ComponentState componentState, Dictionary<string, string> additionalParams)
        {
            IISFilterEnvironmentSettingsSerializable machineData = GetMachineData(foundSettingsKey);
            IISFilterEnvironmentSettingsSerializable modifiedMachineData = null;

            MachineNameSerializable machineNameConverted = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.MachineNameToSerializable(machineName);
            // A record with no structured name is always rewritten, so a record that holds only
            // the text name gains the structured form on its next check-in. Otherwise, names that
            // differ only in letter case count as equal.
            if ((machineData.MachineName_Structured == null)
                || !machineNameConverted.EqualsIgnoreCase(machineData.MachineName_Structured))
            {
                Logger.Trace("Machine name different, updating for settings key {0}: from {1} to {2}",
                    foundSettingsKey,
                    GetName(machineData),
                    machineName.CreateText());
                if (modifiedMachineData == null)
                    modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                // Both forms are written so that the text stored under the JSON name "MachineName"
                // matches the structured one.
                modifiedMachineData.MachineName_Old = machineName.CreateText();
                modifiedMachineData.MachineName_Structured = machineNameConverted;
            }


            // A null state leaves the stored state untouched. The stored state is passed into the
            // conversion, and the result is compared with it through Equals.
            if (componentState != null)
            {
                ComponentStateSerializable componentStateConverted = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.ComponentStateToSerializable(componentState, machineData.ComponentState);
                if (!componentStateConverted.Equals(machineData.ComponentState))
                {
                    if (modifiedMachineData == null)
                        modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                    modifiedMachineData.ComponentState = componentStateConverted;
                }
            }

            string appVersion;
            // The version check is optional: a null dictionary or a missing "ApplicationVersion"
            // entry skips it. The comparison is ordinal and case-sensitive, so a reported value
            // against a stored null counts as a change.
            if (additionalParams != null && additionalParams.TryGetValue("ApplicationVersion", out appVersion)
                && (!appVersion.Equals(machineData.ApplicationVersion)))
            {
                if (modifiedMachineData == null)
                    modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                modifiedMachineData.ApplicationVersion = appVersion;
            }

            if (modifiedMachineData != null)
            {
                SetMachineData(foundSettingsKey, modifiedMachineData);
            }

            return (modifiedMachineData != null);
        }

        /// <summary>
        /// Moves the record unchanged to settingsKey and returns the new key. GetMachineData runs
        /// first and throws if the old record is missing, so nothing is removed in that case.
        /// </summary>
        public string ConvertToNewSettingsKey(string foundSettingsKey, string settingsKey)
        {
            //NOTE: no need to check settings key equality

            IISFilterEnvironmentSettingsSerializable machineData = GetMachineData(foundSettingsKey);

            string newSettingsKey = settingsKey;    //it expands to a new IIS instance ID (to .config filename and SettingsCache rec)

            _settingsProvider.RemoveComponent(foundSettingsKey, _componentType);    //first remove (to avoid 2 records for single IIS)
            SetMachineData(newSettingsKey, machineData);  //then write
            return newSettingsKey;
        }

        /// <summary>
        /// Creates and stores a fresh record under settingsKey and returns that key.
        /// additionalParams must contain "Name" and "ApplicationVersion", because the Dictionary
        /// indexer throws KeyNotFoundException for a missing key, and that happens before anything
        /// is written.
        /// </summary>
        public string RegisterNew(string settingsKey, MachineName machineName, Dictionary<string, string> additionalParams, ComponentState componentState)
        {
            lock(_lockForOwaEcpSecretSharing)
            {
                //OWA - ECP hash metadata sharing
                byte[] sharedHashSecret = null;
                // OWA and ECP each look for the other's record under the same settings key and
                // copy its HashSecret, so both end up with the same bytes. Any other component
                // type, or a missing sibling record, falls through to a new random secret.
                if(_componentType == "iis_owa")
                {
                    //owa tries reuse ECP secret if there
                    IISFilterEnvironmentSettingsSerializable ecpMetadata = _settingsProvider.GetComponent<IISFilterEnvironmentSettingsSerializable>(settingsKey, "iis_owa_ctrl_panel");
                    if(ecpMetadata != null)
                    {
                        sharedHashSecret = ecpMetadata.HashSecret;
                        Logger.Trace("HashBytes reused for OWA from ECP");
                    }
                }
                else if(_componentType == "iis_owa_ctrl_panel")
                {
                    //ecp still tries reuse OWA secret if there
                    IISFilterEnvironmentSettingsSerializable owaMetadata = _settingsProvider.GetComponent<IISFilterEnvironmentSettingsSerializable>(settingsKey, "iis_owa");
                    if(owaMetadata != null)
                    {
                        sharedHashSecret = owaMetadata.HashSecret;
                        Logger.Trace("HashBytes reused for ECP from OWA");
                    }
                }
                // Fills 64 bytes from the cryptographic random generator when no sibling secret
                // was found.
                if(sharedHashSecret == null)
                {
                    sharedHashSecret = new byte[64];
                    new RNGCryptoServiceProvider().GetBytes(sharedHashSecret);
                }

                bool? enabledForMigration, allowNon2FAUsersForMigration;
                // Reads flags carried over from a migration. A null value means none was carried
                // over, and that flag then defaults to true in the new record.
                _settingsProvider.GetComponentSettingsToMigrate(_componentType, out enabledForMigration, out allowNon2FAUsersForMigration);

                MachineNameSerializable machineNameConverted = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.MachineNameToSerializable(machineName);

                IISFilterEnvironmentSettingsSerializable newMachineData = new IISFilterEnvironmentSettingsSerializable()
                {
                    Name = additionalParams["Name"],
                    EnvironmentKey = GetCurrentEnvironmentKey(),
                    MachineName_Old = machineName.CreateText(),
                    MachineName_Structured = machineNameConverted,


                    HashSecret = sharedHashSecret,

                    AllowNon2FAUsers = allowNon2FAUsersForMigration ?? true,

                    Enabled = enabledForMigration ?? true,

                    ApplicationVersion = additionalParams["ApplicationVersion"],

                    ComponentState = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.ComponentStateToSerializable(componentState, null)
                };
                // The write happens while the lock is still held, so a sibling registration
                // waiting on the lock finds this record and its secret.
                SetMachineData(settingsKey, newMachineData);

                return settingsKey;
            }
        }

        public bool UnregisterBySettingsKey(string settingsKey)
        {
            return _settingsProvider.RemoveComponent(settingsKey, _componentType);
        }

        /// <summary>
        /// Returns the stored settings object typed as object. A missing record throws, as in the
        /// other lookups.
        /// </summary>
        public object GetCurrentSettingsRaw(string foundSettingsKey)
        {
            return GetMachineData(foundSettingsKey);
        }
        /// <summary>
        /// onlyAfterVersion is not read here, because IIS records have no Version field, so the
        /// full settings come back on every call. HashSecret and ApplicationVersion are placed in
        /// IisSettings next to the common settings.
        /// </summary>
        public WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration GetCurrentSettings(string foundSettingsKey, long? onlyAfterVersion)
        {
            IISFilterEnvironmentSettingsSerializable machineData = GetMachineData(foundSettingsKey);

            WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration res = new WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration();
            res.Settings = ToComponentSettings(machineData);

            res.IisSettings = new IisAdditionalSettings();
            res.IisSettings.HashSecret = machineData.HashSecret;
            res.IisSettings.ApplicationVersion = machineData.ApplicationVersion;

            return res;
        }
        /// <summary>
        /// Returns null when the record has no component state, and throws when there is no record.
        /// </summary>
        public int? GetHighestSeenCompatibility(string foundSettingsKey)
        {
            IISFilterEnvironmentSettingsSerializable machineData = GetMachineData(foundSettingsKey);
            return machineData.ComponentState?.HighestSeenCompatibility;
        }

        /// <summary>
        /// The provider calls the lambda once per stored record of this type. The result is an
        /// empty list when no records exist.
        /// </summary>
        public List<ComponentInfoWithSettings> GetComponents()
        {
            List<ComponentInfoWithSettings> components = new List<ComponentInfoWithSettings>();
            _settingsProvider.GetComponents<IISFilterEnvironmentSettingsSerializable>(_componentType, (componentId, machineData) =>
            {
                components.Add(ToComponentInfoWithSettings(componentId, machineData));
            }
            );

            return components;
        }

        /// <summary>
        /// Unlike the other lookups, returns null for a missing record instead of throwing.
        /// </summary>
        public ComponentInfoWithSettings GetComponent(string foundSettingsKey)
        {
            IISFilterEnvironmentSettingsSerializable machineData = _settingsProvider.GetComponent<IISFilterEnvironmentSettingsSerializable>(foundSettingsKey, _componentType);
            if (machineData == null)
                return null;
            return ToComponentInfoWithSettings(foundSettingsKey, machineData);
        }

        private ComponentInfoWithSettings ToComponentInfoWithSettings(string componentId, IISFilterEnvironmentSettingsSerializable machineData)
        {
            ComponentInfoWithSettings res = new ComponentInfoWithSettings();
            res.Info = new ComponentInfo();
            res.Info.Key = componentId;
            res.Info.Name = GetName(machineData);
            res.Settings = ToComponentSettings(machineData);
            return res;
        }

        /// <summary>
        /// A null SolutionKey is reported as an empty string, which is the same value SetSettings
        /// accepts to clear the key. The FIDO origin is chosen by FidoOriginUtils.SelectFidoOrigin
        /// from the component type, the stored value and the provider.
        /// </summary>
        private ComponentSettings ToComponentSettings(IISFilterEnvironmentSettingsSerializable machineData)
        {
            return new ComponentSettings()
            {
                Enabled = machineData.Enabled,
                AllowNon2FaUsers = machineData.AllowNon2FAUsers,
                FidoOrigin = FidoOriginUtils.SelectFidoOrigin(_componentType, machineData.FidoOrigin, _settingsProvider),
                SolutionKey = (machineData.SolutionKey == null) ? string.Empty : machineData.SolutionKey
            };
        }

        /// <summary>
        /// Applies only the settings the caller supplied: nullable flags that have a value and
        /// strings that are not null. The rest stay as stored, and each supplied value is added to
        /// the audit detail with its old and new value. Every WelvaliaException is thrown before
        /// SetMachineData, so a rejected FIDO origin or solution key stores none of the changes
        /// from the same call.
        /// </summary>
        public void SetSettings(ComponentWithSettings component)
        {
            IISFilterEnvironmentSettingsSerializable machineData = GetMachineData(component.Info.Key);

            DetailForAuditLog auditDetail = new DetailForAuditLog();

            IISFilterEnvironmentSettingsSerializable modifiedMachineData = null;

            if (component.Settings.Enabled.HasValue)
            {
                auditDetail.Add("Enabled", machineData.Enabled, component.Settings.Enabled.Value);
                if (modifiedMachineData == null)
                    modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                modifiedMachineData.Enabled = component.Settings.Enabled.Value;
            }
            if (component.Settings.AllowNon2FaUsers.HasValue)
            {
                auditDetail.Add("AllowNon2FAUsers", machineData.AllowNon2FAUsers, component.Settings.AllowNon2FaUsers.Value);
                if (modifiedMachineData == null)
                    modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                modifiedMachineData.AllowNon2FAUsers = component.Settings.AllowNon2FaUsers.Value;
            }
            // A FIDO origin is rejected for component types where
            // FidoOriginUtils.FidoOriginManualSettingSupported returns false.
            if (component.Settings.FidoOrigin != null)
            {
                if (!FidoOriginUtils.FidoOriginManualSettingSupported(_componentType))
                {
                    throw new WelvaliaException("Cannot set FIDO origin for component type: " + _componentType);
                }

                auditDetail.Add("FidoOrigin", machineData.FidoOrigin, component.Settings.FidoOrigin);

                if (modifiedMachineData == null)
                    modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                modifiedMachineData.FidoOrigin= component.Settings.FidoOrigin;
            }
            if (component.Settings.SolutionKey != null)
            {
                // Single throws unless exactly one registered component type has this key.
                ComponentTypeInfo componentTypeInfo = ComponentTypesRepository.Get().Single(t => t.Key == _componentType);
                if (!(componentTypeInfo.HasSolutions))
                {
                    throw new WelvaliaException("Cannot set solution key for component type (solutions not supported for this component type): " + _componentType);
                }
                string solutionTypeKey = componentTypeInfo.SolutionTypeKey;

                if (solutionTypeKey == null)
                {
                    throw new WelvaliaException("Cannot set solution key for component type (SolutionTypeKey not configured for this component type): " + _componentType);
                }

                //NOTE: One obvious way to refactor this is to use machineData.ComponentKey
                //-- but this would change hash secret for all currently running components,
                //-- that use shared hash secret and are not yet configured for a solution,
                //-- so we decided to keep using current component key.

                string oldSolutionKey = machineData.SolutionKey;
                // An empty string clears the key: "" becomes null before it is audited, stored and
                // compared.
                string newSolutionKeyResolved = (component.Settings.SolutionKey != "") ? component.Settings.SolutionKey : null;
                auditDetail.Add("SolutionKey", oldSolutionKey, newSolutionKeyResolved);

                if (modifiedMachineData == null)
                    modifiedMachineData = CacheUtils.WillBeModified_DeepCopy(machineData);
                modifiedMachineData.SolutionKey = newSolutionKeyResolved;

                // A new secret is derived only when the resolved key actually differs. Example:
                // stored null with request "" resolves to null versus null, so HashSecret stays.
                // Stored "A" with request "" gives null versus "A", so the secret is recomputed
                // from the component key.
                if(oldSolutionKey != newSolutionKeyResolved)
                {
                    Logger.Trace("Solution key was changed, creating new hash secret");
                    modifiedMachineData.HashSecret = CreateHashSecretForSolution(component.Info.Key, solutionTypeKey, newSolutionKeyResolved);
                }
            }
            if (modifiedMachineData != null)
            {
                // The name comes from the record as read before the write and is used for both the
                // log line and the audit event.
                string name = String.Format("{0} ({1})", GetName(machineData), _componentType);
                SetMachineData(component.Info.Key, modifiedMachineData);

                // The record is written in any case, but logging and auditing happen only when the
                // audit detail has entries.
                if (auditDetail.HasEntries())
                {
                    Logger.Info("The component '{0}' settings were successfully updated.", name);
                    AuditLog.AuditEvent(AuditEvent.SetComponentSetting, name, EventLogEntryType.SuccessAudit, null,
                                        AuditReason.NoReason, auditDetail.CreateDetail(), new ReportEventDataSerializable()
                                        .AddComponent(_componentType, component.Info.Key, GetName(machineData)));
                }
            }
        }

        public int GetCount()
        {
            return _settingsProvider.GetComponentCount<IISFilterEnvironmentSettingsSerializable>(_componentType);
        }

        /// <summary>
        /// Maps the component type to its WebAppKeys value and returns that value's string form.
        /// RegisterNew stores the result as EnvironmentKey.
        /// </summary>
        private string GetCurrentEnvironmentKey()
        {
            WebAppKeys webAppKey = DefaultComponentTypesConversions.ToWebAppKey(_componentType);
            return StringEnums.GetStringValue(webAppKey);
        }

        /// <summary>
        /// Uses the structured machine name, converted back and rendered as text, when one is
        /// present. Otherwise it returns the text name MachineName_Old.
        /// </summary>
        private static string GetName(IISFilterEnvironmentSettingsSerializable settings)
        {
            if (settings.MachineName_Structured != null)
            {
                MachineName machineName = WELVALIA.Core.Services.ComponentRegistration.Data.Conversions.MachineNameFromSerializable(settings.MachineName_Structured);
                Logger.Trace("Structured name found");
                Logger.Trace("Structured name found: {0}", machineName.CreateText());
                return machineName.CreateText();
            }
            Logger.Trace("Old name found");
            Logger.Trace("Old name found: {0}", settings.MachineName_Old);
            return settings.MachineName_Old;
        }

        /// <summary>
        /// Adds one sample per stored record, passing the record's AllowNon2FAUsers flag and
        /// application version, and passes listsLimit through unchanged.
        /// </summary>
        public ComponentTypeStatistics GetStatistics(int? listsLimit)
        {
            StatisticsCollector statistics = new StatisticsCollector();
            _settingsProvider.GetComponents<IISFilterEnvironmentSettingsSerializable>(_componentType, (componentId, machineData) =>
            {
                statistics.AddSample(machineData.ComponentState, GetName(machineData), true, listsLimit, machineData.AllowNon2FAUsers, machineData.ApplicationVersion);
            }
            );
            return statistics.GetResult();
        }

        /// <summary>
        /// IIS records have no Version field, and GetCurrentSettings ignores onlyAfterVersion, so
        /// there is nothing here to raise.
        /// </summary>
        public void IncrementVersion(string settingsKey)
        {
            //version not implemented
            //=> this function is currently maintain just for compatibility with IComponentRegistration interface
        }

        /// <summary>
        /// Derives a secret from the solution type key and the solution key. A null solution key is
        /// replaced by componentKey, which ties the secret to that one component. The pair is
        /// serialized as JSON with properties in declaration order, so equal inputs give the hasher
        /// the same text. The text is then hashed by SensitiveDataHasher under the common salt key.
        /// </summary>
        private byte[] CreateHashSecretForSolution(string componentKey, string solutionTypeKey, string solutionKey)
        {
            Logger.Trace("Creating new hash secret for solution");
            if (solutionKey == null)
            {
                Logger.Trace("Solution key not set - components from the same caller (with the same componentKey) will be parts of the solution");
                solutionKey = componentKey;
            }

            var objToHash = new
            {
                key_owning_listing = solutionTypeKey,
                clone_ref_listing = solutionKey
            };

            return new SensitiveDataHasher(_settingsProvider, CommonHashSecretSaltKey).HashDataAsBytes(Newtonsoft.Json.JsonConvert.SerializeObject(objToHash));
        }
    }
}
