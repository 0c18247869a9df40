/*
 * Keeps registrations of identity provider connectors under the fixed type string
 * "identity_provider_connector", storing per key a machine name, state, application version, site
 * URL, FIDO origin and a version counter. Whenever registration data or settings change, and on
 * IncrementVersion, a deep copy with Version raised by one is written, and GetCurrentSettings uses
 * that counter to skip callers that already hold the latest version. Returned registrations
 * combine the stored settings with the identity provider configurations listed for the same key.
 * Settings changes are audited, while key conversion and raw settings requests are refused with
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WELVALIA.Core.Services.ComponentRegistration.Data;
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Settings;
using static WELVALIA.Core.SettingsAccess.IdentityProviderSettingsAccess;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;
using ApiDTOs = WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.Services.ComponentRegistration
{
    class ComponentRegistration_IdentityProviderConnector: IComponentRegistration
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        private readonly ISettingsProvider _settingsProvider;

        public ComponentRegistration_IdentityProviderConnector(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// Strict lookup that turns a missing entry into a not-found exception naming the key.
        /// </summary>
        private IdentityProviderServerSettingsSerializable GetMachineData(string settingsKey)
        {
            var machineData = _settingsProvider.GetComponent<IdentityProviderServerSettingsSerializable>(settingsKey, "identity_provider_connector");
            if (machineData == null)
            {
                throw WelvaliaItemNotFoundException.Create("Identity Provider Connector component", settingsKey);
            }
            return machineData;
        }

        private void SetMachineData(string settingsKey, IdentityProviderServerSettingsSerializable machineData)
        {
            _settingsProvider.SetComponent(settingsKey, "identity_provider_connector", machineData);
        }

        /// <summary>
        /// Returns the key when an entry exists and null otherwise, without throwing.
        /// </summary>
        public string FindBySettingsKey(string settingsKey)
        {
            var machineData = _settingsProvider.GetComponent<IdentityProviderServerSettingsSerializable>(settingsKey, "identity_provider_connector");
            return machineData == null ? null : settingsKey;
        }
        
        /// <summary>
        /// Compares the name ignoring case, the state when one is given, and ApplicationVersion
        /// when present and different; a deep copy is made at the first difference so the
        /// provider's object stays unchanged.
        /// </summary>
        public bool UpdateIfNeeded(string foundSettingsKey, MachineName machineName, ComponentState componentState, Dictionary<string, string> additionalParams)
        {
            var machineData = GetMachineData(foundSettingsKey);
            IdentityProviderServerSettingsSerializable machineDataModified = null;

            var machineNameSerialized = Data.Conversions.MachineNameToSerializable(machineName);
            if (!machineNameSerialized.EqualsIgnoreCase(machineData.MachineName_Structured))
            {
                Logger.Trace("Machine name different, updating for settings key {0}: from {1} to {2}", foundSettingsKey, GetName(machineData), machineName.CreateText());

                if (machineDataModified == null)
                    machineDataModified = CacheUtils.WillBeModified_DeepCopy(machineData);
                machineDataModified.MachineName_Structured = machineNameSerialized;
            }

            if (componentState != null)
            {
                var componentStateSerialized = Data.Conversions.ComponentStateToSerializable(componentState, machineData.ComponentState);
                if (!componentStateSerialized.Equals(machineData.ComponentState))
                {
                    if (machineDataModified == null)
                        machineDataModified = CacheUtils.WillBeModified_DeepCopy(machineData);
                    machineDataModified.ComponentState = componentStateSerialized;
                }
            }

            string applicationVersion;
            if (additionalParams != null && additionalParams.TryGetValue("ApplicationVersion", out applicationVersion) && !applicationVersion.Equals(machineData.ApplicationVersion))
            {
                if (machineDataModified == null)
                    machineDataModified = CacheUtils.WillBeModified_DeepCopy(machineData);
                machineDataModified.ApplicationVersion = applicationVersion;
            }

            // Update if needed
            if (machineDataModified != null)
            {
                // Raising Version on each real change lets GetCurrentSettings report new data;
                // when nothing changed, neither the version nor the store is touched.
                machineDataModified.Version += 1;
                SetMachineData(foundSettingsKey, machineDataModified);
            }

            return machineDataModified != null;
        }

        public string ConvertToNewSettingsKey(string foundSettingsKey, string settingsKey)
        {
            // Always throws: entries of this type are never moved between keys.
            throw new InvalidOperationException("Identity Provider Connectors are always registered with new settings key");
        }

        /// <summary>
        /// Takes SiteUrl from additionalParams besides ApplicationVersion, and each stays null when
        /// absent. Version is not assigned here, so it keeps its default value.
        /// </summary>
        public string RegisterNew(string settingsKey, MachineName machineName, Dictionary<string, string> additionalParams, ComponentState componentState)
        {
            var machineNameSerialized = Data.Conversions.MachineNameToSerializable(machineName);
            
            string applicationVersion = null;
            string siteUrl = null;
            if (additionalParams != null)
            {
                additionalParams.TryGetValue("ApplicationVersion", out applicationVersion);
                additionalParams.TryGetValue("SiteUrl", out siteUrl);
            }

            var fullSettings = new IdentityProviderServerSettingsSerializable
            {
                MachineName_Structured = machineNameSerialized,
                ComponentState = ComponentRegistration.Data.Conversions.ComponentStateToSerializable(componentState, null),
                SiteUrl = siteUrl,
                ApplicationVersion = applicationVersion
            };

            SetMachineData(settingsKey, fullSettings);

            return settingsKey;
        }

        public bool UnregisterBySettingsKey(string settingsKey)
        {
            return _settingsProvider.RemoveComponent(settingsKey, "identity_provider_connector");
        }

        public object GetCurrentSettingsRaw(string foundSettingsKey)
        {
            // Always throws; callers use GetCurrentSettings for this type.
            throw new InvalidOperationException("Identity Provider Connectors always use new API");
        }

        public ApiDTOs.ComponentRegistration GetCurrentSettings(string foundSettingsKey, long? onlyAfterVersion)
        {
            var machineData = GetMachineData(foundSettingsKey);
            // Returns null when the caller already holds this version or a newer one. Example:
            // stored Version 5 with onlyAfterVersion 5 gives null, with 4 gives the full
            // registration; with no onlyAfterVersion the registration is always built.
            if (onlyAfterVersion.HasValue && machineData.Version <= onlyAfterVersion.Value)
                return null;

            var result = new ApiDTOs.ComponentRegistration();
            result.Version = machineData.Version;
            result.Settings = ToComponentSettings(machineData);

            result.IdentityProviderConfigurations = new List<IdentityProviderConfiguration>();
            // Configurations come from the provider under the same key and are converted one by
            // one in the order they are listed.
            var identityProviders = _settingsProvider.GetIdentityProviderConfigurationList(foundSettingsKey);
            foreach (var identityProvider in identityProviders)
            {
                result.IdentityProviderConfigurations.Add(FromSerializable(identityProvider));
            }

            return result;
        }

        public int? GetHighestSeenCompatibility(string foundSettingsKey)
        {
            // Throws for an unknown key, but yields null when no state is stored.
            return GetMachineData(foundSettingsKey).ComponentState?.HighestSeenCompatibility;
        }

        public List<ComponentInfoWithSettings> GetComponents()
        {
            var result = new List<ComponentInfoWithSettings>();
            // Each stored entry reaches the callback and is added with both its info and its
            // settings.
            _settingsProvider.GetComponents<IdentityProviderServerSettingsSerializable>("identity_provider_connector", (componentId, machineData) =>
            {
                result.Add(ToComponentInfoWithSettings(componentId, machineData));
            });
            return result;
        }

        public ComponentInfoWithSettings GetComponent(string foundSettingsKey)
        {
            // Returns null for an unknown key rather than throwing.
            var machineData = _settingsProvider.GetComponent<IdentityProviderServerSettingsSerializable>(foundSettingsKey, "identity_provider_connector");
            if (machineData == null)
                return null;
            return ToComponentInfoWithSettings(foundSettingsKey, machineData);
        }

        

        private ComponentInfoWithSettings ToComponentInfoWithSettings(string componentId, IdentityProviderServerSettingsSerializable machineData)
        {
            var result = new ComponentInfoWithSettings();
            result.Info = new ComponentInfo();
            result.Info.Key = componentId;
            result.Info.Name = GetName(machineData);
            result.Settings = ToComponentSettings(machineData);
            return result;
        }

        /// <summary>
        /// SiteUrl is copied as stored, while FidoOrigin is chosen by
        /// FidoOriginUtils.SelectFidoOrigin from the stored value and the provider.
        /// </summary>
        private ComponentSettings ToComponentSettings(IdentityProviderServerSettingsSerializable machineData)
        {
            return new ComponentSettings
            {
                SiteUrl = machineData.SiteUrl,
                FidoOrigin = Utils.FidoOriginUtils.SelectFidoOrigin("identity_provider_connector", machineData.FidoOrigin, _settingsProvider)
            };
        }

       
        /// <summary>
        /// Applies only the settings the caller sent: a null SiteUrl or FidoOrigin keeps the stored
        /// value. Each applied value is recorded with its old and new value in the audit detail,
        /// and all changes are written in one deep copy with Version raised by one.
        /// </summary>
        public void SetSettings(ComponentWithSettings component)
        {
            var oldSetting = GetMachineData(component.Info.Key);
            
            var auditDetail = new DetailForAuditLog();
            IdentityProviderServerSettingsSerializable settingsModified = null;

            if (component.Settings.SiteUrl != null)
            {
                auditDetail.Add("SiteUrl", oldSetting.SiteUrl, component.Settings.SiteUrl);
                if (settingsModified == null)
                    settingsModified = CacheUtils.WillBeModified_DeepCopy(oldSetting);
                settingsModified.SiteUrl = component.Settings.SiteUrl;
            }
            if (component.Settings.FidoOrigin != null)
            {
                // This check runs before any write, so a refused FIDO origin leaves the stored
                // entry unchanged even if SiteUrl was already set on the copy.
                if (!Utils.FidoOriginUtils.FidoOriginManualSettingSupported("identity_provider_connector"))
                    throw new WelvaliaException("Cannot set FIDO origin for component type: " + "identity_provider_connector");

                auditDetail.Add("FidoOrigin", oldSetting.FidoOrigin, component.Settings.FidoOrigin);
                if (settingsModified == null)
                    settingsModified = CacheUtils.WillBeModified_DeepCopy(oldSetting);
                settingsModified.FidoOrigin = component.Settings.FidoOrigin;
            }

            if (settingsModified != null)
            {
                // Label for the log and audit entry: the name text followed by the type in
                // parentheses, so a name text SRV1 gives "SRV1 (identity_provider_connector)".
                var componentType = $"{GetName(oldSetting)} ({"identity_provider_connector"})";

                settingsModified.Version += 1;
                SetMachineData(component.Info.Key, settingsModified);

                // The info log and audit event are emitted only when detail entries were recorded.
                if (auditDetail.HasEntries())
                {
                    Logger.Info("The component '{0}' settings were successfully updated.", componentType);
                    AuditLog.AuditEvent(AuditEvent.SetComponentSetting, componentType, EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, auditDetail.CreateDetail(),
                        new ReportEventDataSerializable().AddComponent("identity_provider_connector", component.Info.Key, GetName(oldSetting)));
                }
            }
        }


        public int GetCount()
        {
            return _settingsProvider.GetComponentCount<IdentityProviderServerSettingsSerializable>("identity_provider_connector");
        }

        /// <summary>
        /// Turns the stored structured name into text, logging it at trace level along the way.
        /// </summary>
        private static string GetName(IdentityProviderServerSettingsSerializable settings)
        {
            var machineName = Data.Conversions.MachineNameFromSerializable(settings.MachineName_Structured);
            Logger.Trace("Structured name found");
            Logger.Trace("Structured name found: {0}", machineName.CreateText());
            return machineName.CreateText();
        }

        public ApiDTOs.ComponentTypeStatistics GetStatistics(int? listsLimit)
        {
            var statistics = new StatisticsCollector();
            _settingsProvider.GetComponents<IdentityProviderServerSettingsSerializable>("identity_provider_connector", (componentId, machineData) =>
            {
                var identityProviders = _settingsProvider.GetIdentityProviderConfigurationList(componentId);
                // A connector counts as allowing non-2FA users if any of its configurations does.
                var allowNon2FaUsers = identityProviders.Any(x => x.AllowNon2FaUsers);
                // Max over nullable counts skips configurations without a service provider list
                // and gives null for an empty list, which GetValueOrDefault turns into 0. Example:
                // counts 3, none and 7 give 7.
                var maxServiceProviders = identityProviders.Max(w => w.ServiceProviders?.Count);
                statistics.AddSample(machineData.ComponentState, GetName(machineData), false, listsLimit, allowNon2FaUsers, machineData.ApplicationVersion, maxServiceProviders.GetValueOrDefault());
            });
            return statistics.GetResult();
        }

        public void IncrementVersion(string settingsKey)
        {
            // Throws for an unknown key; otherwise a deep copy gets Version raised by one and is
            // stored, so a later GetCurrentSettings call with the old version returns data again.
            var machineData = GetMachineData(settingsKey);

            machineData = CacheUtils.WillBeModified_DeepCopy(machineData);
            machineData.Version += 1;

            SetMachineData(settingsKey, machineData);
        }
    }
}
