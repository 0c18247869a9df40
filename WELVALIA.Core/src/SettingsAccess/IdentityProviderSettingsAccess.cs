/*
 * Manages identity provider configurations stored per server settings key, and converts API
 * consumer settings between a public form and an internal form whose password fields are blank.
 * Create, update and remove each take one static lock, validate where needed, write through the
 * settings provider, and then increment the identity provider connector component's version. Each
 * of them then writes a log line and an audit event tagged with that component. Stored entries use
 * a serializable subclass, and reflection copies public properties to and from the plain
 * configuration type. Reads go straight to the provider without the lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using WELVALIA.Core.Services.ComponentRegistration;
using WELVALIA.Core.Services.ComponentRegistration.Data;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.SettingsAccess
{
    public class ApiConsumerSettingsInternal
    {
        public string ApiUsername { get; set; }
        public string ApiPassword { get; set; }
        public string ApiPasswordSalt { get; set; }
        public string Name { get; set; }
        public CredentialsType Type { get; set; }
        public bool EnabledForAuthApi { get; set; }
        public bool EnabledForManagementApi { get; set; }
        public bool CoreComputer { get; set; }
        public string InvitationName { get; set; }

        /// <summary>
        /// Copies every field from the public settings except ApiPassword, which is discarded.
        /// ApiPassword and ApiPasswordSalt start as empty strings rather than null.
        /// </summary>
        public ApiConsumerSettingsInternal(ApiConsumerSettingsPublic apiConsumerSettingsPublic)
        {
            ApiUsername = apiConsumerSettingsPublic.ApiUsername;
            ApiPassword = string.Empty;
            ApiPasswordSalt = string.Empty;
            Name = apiConsumerSettingsPublic.Name;
            Type = apiConsumerSettingsPublic.Type;
            EnabledForAuthApi = apiConsumerSettingsPublic.EnabledForAuthApi;
            EnabledForManagementApi = apiConsumerSettingsPublic.EnabledForManagementApi;
            CoreComputer = apiConsumerSettingsPublic.CoreComputer;
            InvitationName = apiConsumerSettingsPublic.InvitationName;
        }

        /// <summary>
        /// Leaves every property at its default: strings null, flags false.
        /// </summary>
        public ApiConsumerSettingsInternal()
        {
        }

        /// <summary>
        /// Always returns an empty ApiPassword, whatever is held here, and ApiPasswordSalt has no
        /// counterpart in the result.
        /// </summary>
        public ApiConsumerSettingsPublic ToPublic()
        {
            return new ApiConsumerSettingsPublic
            {
                ApiUsername = ApiUsername,
                ApiPassword = string.Empty,
                Name = Name,
                Type = Type,
                EnabledForAuthApi = EnabledForAuthApi,
                EnabledForManagementApi = EnabledForManagementApi,
                CoreComputer = CoreComputer,
                InvitationName = InvitationName
            };
        }
    }
}

namespace WELVALIA.Core.SettingsAccess
{
    public class IdentityProviderSettingsAccess
    {
        public class IdentityProviderServerSettingsSerializable
        {
            public List<IdentityProviderConfigurationSerializable> Configurations { get; set; }
            /// <summary>
            /// ComponentState is a public field, unlike its sibling members, which are properties.
            /// </summary>
            public ComponentStateSerializable ComponentState;
            public MachineNameSerializable MachineName_Structured { get; set; }
            public string SiteUrl { get; set; }
            public string FidoOrigin { get; set; }
            public long Version { get; set; }
            public string ApplicationVersion { get; set; }
        }

        public class IdentityProviderConfigurationSerializable : IdentityProviderConfiguration
        {
            /// <summary>
            /// A new instance starts with Enabled and AllowNon2FaUsers set to true. Values copied
            /// in afterwards, as ToSerializable does, replace these defaults.
            /// </summary>
            public IdentityProviderConfigurationSerializable()
            {
                Enabled = true;
                AllowNon2FaUsers = true;
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so it serializes create, update and remove across every instance in the process.
        /// Getters never take it, so a read can overlap a write.
        /// </summary>
        private static readonly object lockObj = new object();

        private readonly ISettingsProvider _settingsProvider;

        public IdentityProviderSettingsAccess(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public IdentityProviderConfiguration CreateConfiguration(IdentityProviderConfiguration configuration,
            string serverSettingsKey)
        {
            lock (lockObj)
            {
                ValidateRealmConfiguration(configuration);

                // Overwrites any Id the caller supplied and mutates the caller's object. That same
                // object is returned. If validation throws, the Id is left untouched.
                configuration.Id = Guid.NewGuid().ToString();
                var currentConfigurations = _settingsProvider.GetIdentityProviderConfigurationList(serverSettingsKey);
                // Plain string equality, so names are case-sensitive: "Main" and "main" can both
                // exist.
                if (currentConfigurations.Any(c => c.Name == configuration.Name))
                {
                    throw new WelvaliaException("Configuration with this name already exists.");
                }

                // SingleOrDefault throws InvalidOperationException if more than one stored entry
                // already shares this Id, rather than reaching the duplicate-ID message.
                var configurationWithSameId = currentConfigurations.SingleOrDefault(c => c.Id == configuration.Id);
                if (configurationWithSameId != null)
                {
                    throw new WelvaliaException($"Configuration with such ID already exists: \"{configurationWithSameId.Name}\".");
                }

                string newConfigurationName = configuration.Name;
                _settingsProvider.SetIdentityProviderConfiguration(configuration.Id, serverSettingsKey,
                    ToSerializable(configuration));
                // Runs only after the write succeeds, so a failed store leaves the version
                // unchanged.
                IncrementIdentityProviderComponentConfigurationVersion(serverSettingsKey);
                Logger.Info("The Identity Provider configuration '{0}' successfully created.", newConfigurationName);
                AuditLog.AuditEvent(AuditEvent.CreateIdentityProviderConfiguration, newConfigurationName,
                    EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, null,
                    CreateReportEventData(serverSettingsKey));
                return configuration;
            }
        }

        /// <summary>
        /// Converts each stored entry to a plain configuration, keeping the provider's order. No
        /// stored entries yields an empty list.
        /// </summary>
        public List<IdentityProviderConfiguration> GetConfigurationListForServer(string serverSettingsKey)
        {
            var configurations = _settingsProvider.GetIdentityProviderConfigurationList(serverSettingsKey);
            var res = new List<IdentityProviderConfiguration>();

            foreach (var configuration in configurations)
            {
                res.Add(FromSerializable(configuration));
            }

            return res;
        }

        public void RemoveConfiguration(string configurationId, string serverSettingsKey)
        {
            lock (lockObj)
            {
                // The name is read before removal so the log line and audit event can still name
                // the entry after it is gone.
                string configurationName =
                    _settingsProvider.GetIdentityProviderConfiguration(configurationId, serverSettingsKey).Name;
                _settingsProvider.RemoveIdentityProviderConfiguration(configurationId, serverSettingsKey);
                IncrementIdentityProviderComponentConfigurationVersion(serverSettingsKey);
                Logger.Info("The Identity Provider configuration '{0}' successfully removed.", configurationName);
                AuditLog.AuditEvent(AuditEvent.DeleteIdentityProviderConfiguration, configurationName,
                    EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, null,
                    CreateReportEventData(serverSettingsKey));
            }
        }

        /// <summary>
        /// No existence or name-uniqueness check is done here, unlike CreateConfiguration. Whatever
        /// Id the caller passes is written as-is.
        /// </summary>
        public void UpdateConfiguration(IdentityProviderConfiguration configuration, string serverSettingsKey)
        {
            lock (lockObj)
            {
                ValidateRealmConfiguration(configuration);

                string configurationName = configuration.Name;
                // Fetched before the write so the audit detail records the state prior to the
                // update.
                var oldConfig = _settingsProvider.GetIdentityProviderConfiguration(configuration.Id, serverSettingsKey);
                var newConfig = ToSerializable(configuration);
                _settingsProvider.SetIdentityProviderConfiguration(configuration.Id, serverSettingsKey, newConfig);
                IncrementIdentityProviderComponentConfigurationVersion(serverSettingsKey);

                DetailForAuditLog detail = new DetailForAuditLog();
                // Old and new entries are each serialized to JSON in full, giving the audit detail
                // a before/after pair for the "configuration" key.
                detail.Add("configuration",
                    JsonConvert.SerializeObject(oldConfig),
                    JsonConvert.SerializeObject(newConfig));
                Logger.Info("The Identity Provider configuration '{0}' successfully updated.", configurationName);
                AuditLog.AuditEvent(AuditEvent.UpdateIdentityProviderConfiguration, configurationName,
                    EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, detail.CreateDetail(),
                    CreateReportEventData(serverSettingsKey));
            }
        }

        public IdentityProviderConfiguration GetConfigurationById(string configurationId, string serverSettingsKey)
        {
            return FromSerializable(_settingsProvider.GetIdentityProviderConfiguration(configurationId,
                serverSettingsKey));
        }

        /// <summary>
        /// Reflection copies every public property of IdentityProviderConfiguration, including
        /// inherited ones, from the stored subclass. The copy is shallow, so reference-typed values
        /// are shared with the source. Each property must be writable, or SetValue throws.
        /// </summary>
        public static IdentityProviderConfiguration FromSerializable(
            IdentityProviderConfigurationSerializable serializable)
        {
            var configuration = new IdentityProviderConfiguration();
            foreach (var propertyInfo in typeof(IdentityProviderConfiguration).GetProperties())
            {
                propertyInfo.SetValue(configuration, propertyInfo.GetValue(serializable, null), null);
            }

            return configuration;
        }

        /// <summary>
        /// Mirror of FromSerializable. The result's runtime type is the serializable subclass, and
        /// that is the type the settings provider receives.
        /// </summary>
        private static IdentityProviderConfigurationSerializable ToSerializable(
            IdentityProviderConfiguration configuration)
        {
            var serializable = new IdentityProviderConfigurationSerializable();
            foreach (var propertyInfo in typeof(IdentityProviderConfiguration).GetProperties())
            {
                propertyInfo.SetValue(serializable, propertyInfo.GetValue(configuration, null), null);
            }

            return serializable;
        }

        private static void ValidateRealmConfiguration(IdentityProviderConfiguration configuration)
        {
            // In SELECTED_REALM mode both Realm and RealmName are required; in every other mode both
            // must be null or empty. An empty string counts as not specified in either branch.
            if (configuration.RealmMode == IdentityProviderRealmMode.SELECTED_REALM)
            {
                // Example: with SELECTED_REALM, Realm "corp" and RealmName "" pass this check but
                // fail the next. The first failing check decides the message.
                if (string.IsNullOrEmpty(configuration.Realm))
                {
                    throw new WelvaliaException("Realm must be specified when Realm Mode is set to pre-defined realm.");
                }

                if (string.IsNullOrEmpty(configuration.RealmName))
                {
                    throw new WelvaliaException("Realm name must be specified when Realm Mode is set to pre-defined realm.");
                }
            }
            else
            {
                // Example: in any other mode, with both Realm and RealmName set, only the Realm
                // message is reported, because the method throws at the first violation.
                if (!string.IsNullOrEmpty(configuration.Realm))
                {
                    throw new WelvaliaException("Realm must not be specified when Realm Mode is set to (Custom).");
                }

                if (!string.IsNullOrEmpty(configuration.RealmName))
                {
                    throw new WelvaliaException("Realm name must not be specified when Realm Mode is set to (Custom).");
                }
            }
        }

        private void IncrementIdentityProviderComponentConfigurationVersion(string settingsKey)
        {
            // A fresh registration helper over the same settings provider is built on each call.
            // The version is bumped under the caller's lock.
            var registration = new ComponentRegistration_IdentityProviderConnector(_settingsProvider);
            registration.IncrementVersion(settingsKey);
        }

        private ReportEventDataSerializable CreateReportEventData(string serverSettingsKey)
        {
            // Looks up the connector component registered for this key. It runs after the change
            // is stored, so an exception here reaches the caller even though the write already
            // happened.
            string componentName =
                new ComponentRegistration_IdentityProviderConnector(_settingsProvider).GetComponent(serverSettingsKey)
                    .Info.Name;
            // Tags the audit with the component type "identity_provider_connector", the settings
            // key and the component's display name.
            return new ReportEventDataSerializable().AddComponent("identity_provider_connector", serverSettingsKey,
                componentName);
        }
    }
}
