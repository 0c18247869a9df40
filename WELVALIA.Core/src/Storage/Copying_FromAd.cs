/*
 * Copies the contents of one storage container into another: core settings, components, API
 * consumers, component type settings, identity provider and RADIUS client settings, invitations,
 * realms, users, hard tokens, recovery keys (mrk) and cache states (ocs). Every component-scoped
 * item passes through ComponentIsValidInStandaloneMode, so only components whose key starts with
 * "API?", and records tied to them, reach the target. All other items are copied in full.
 * GetAllComponents reads each component with the serializable type of its component type, and the
 * copy writes it back as JSON. The integrated domain realm also gets LDAP sync options in the
 * target.
 */
using WELVALIA.Core.HardTokens;
using WELVALIA.Core.Mrk.Storage;
using WELVALIA.Core.Offline.OfflineCacheState.Storage;
using WELVALIA.Core.Realms;
using static WELVALIA.Core.Services.ComponentRegistration.ComponentRegistration_Generic_WithoutSettings;
using static WELVALIA.Core.Services.ComponentRegistration.ComponentRegistration_IISFilter;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Users;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities.Realms;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Transactions;

namespace WELVALIA.Core.Storage
{
    class Copying_FromAd
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Copies directory-backed storage into standalone storage. Order matters: components are
        /// read once and reused to filter identity providers, RADIUS clients and the mrk and ocs
        /// records.
        /// </summary>
        public static void DoStorageLevelCopy(StorageContainer from_storageContainer, StorageContainer to_storageContainer)
        {
            //copy settings
            foreach (var settings in from_storageContainer.settingsProvider.GetAllCoreSettings())
            {
                // Settings are copied one key at a time within each subsystem, with their string
                // values unchanged.
                string subsystem = settings.Key;
                foreach (var kv in settings.Value)
                {
                    string key = kv.Key;
                    string data = kv.Value;
                    to_storageContainer.settingsProvider.SetCoreSetting(subsystem, key, data);
                }
            }

            //copy components
            List<ComponentInfo> components = GetAllComponents(from_storageContainer);
            foreach (var c in components)
            {
                // Only components accepted by ComponentIsValidInStandaloneMode are written to the
                // target.
                if (ComponentIsValidInStandaloneMode(c.componentKey))
                {
                    // The typed object read by GetAllComponents is serialized to JSON again for
                    // the target.
                    to_storageContainer.settingsProvider.SetComponent(c.componentKey, c.componentType, JsonConvert.SerializeObject(c.data));
                }
            }

            //copy api consumers
            foreach (var apiconsumer in from_storageContainer.settingsProvider.GetAllApiConsumers())
            {
                // API consumers are copied without filtering.
                to_storageContainer.settingsProvider.AddApiConsumer(apiconsumer);
            }

            //copy component type settings
            var allCtypes = ComponentTypesRepository.Get().Select((t) => t.Key);
            // Every known component type is tried; a type without stored settings (null) is
            // skipped.
            foreach (var c in allCtypes)
            {
                var s = from_storageContainer.settingsProvider.GetComponentTypeSettings(c);
                if (s != null)
                {
                    to_storageContainer.settingsProvider.SetComponentTypeSettings(c, s);
                }
            }

            //copy idps
            var idps = components.Where((c) => c.componentType == "identity_provider_connector").Select((c) => c.componentKey);
            // The keys come from every component read, and the same key check as for components is
            // applied, so only identity providers of copied components are written.
            foreach (var idp in idps)
            {
                if (ComponentIsValidInStandaloneMode(idp))
                {
                    foreach (var setting in from_storageContainer.settingsProvider.GetIdentityProviderConfigurationList(idp))
                    {
                        // Each configuration keeps its Id and stays attached to the same component
                        // key.
                        to_storageContainer.settingsProvider.SetIdentityProviderConfiguration(setting.Id, idp, setting);
                    }
                }
            }

            //copy radiusclients
            var radiuses = components.Where((c) => c.componentType == "radius").Select((c) => c.componentKey);
            foreach (var radius in radiuses)
            {
                // Same filtering as for identity providers: only RADIUS clients of copied
                // components are written.
                if (ComponentIsValidInStandaloneMode(radius))
                {
                    foreach (var setting in from_storageContainer.settingsProvider.GetRadiusClientList(radius))
                    {
                        to_storageContainer.settingsProvider.SetRadiusClient(setting.Id, radius, setting);
                    }
                }
            }

            //copy invitations
            foreach (var invitation in from_storageContainer.settingsProvider.GetInvitations())
            {
                // Invitations are copied without filtering.
                to_storageContainer.settingsProvider.SetInvitation(invitation);
            }

            //copy realms
            foreach (var realm in from_storageContainer.realmStorage.GetRealms(true))
            {
                // Every realm is saved first; only the integrated domain realm additionally gets
                // sync options.
                to_storageContainer.realmStorage.SaveRealm(realm);
                //fill with idp sync data
                //copy only for idp realm
                if (realm.Key == RealmUtils.GetIntegratedDomainRealmKey())
                {
                    // ConfigStr holds key=value entries separated by semicolons and newlines: an
                    // LDAP object filter for person users, authType, and the attribute names for
                    // user and DN. The realm name becomes the LDAP server path, with SyncInterval
                    // 0 and LastSync Never.
                    var syncOptions = new RealmSyncOptions()
                    {
                        ServerPath = "LDAP://" + realm.Name,
                        LdapType = WELVALIA.Services.Interfaces.DTOs.LdapServerType.Windows,
                        ConfigStr = "objFilter=(&(objectCategory=person)(objectClass=user));\nauthType=1;\nattrUser=sAMAccountName;\nattrDN=distinguishedName",
                        User = "",//there will be default sync user
                        Password = "",
                        SyncInterval = 0,
                        LastSync = RealmSyncOptions.Never
                    };
                    to_storageContainer.realmStorage.SetSyncOptions(realm.Key, syncOptions);
                }
            }

            //copy users
            from_storageContainer.userStorage.WithUsers(true, (user) =>
            {
                // Each user is saved into the target as it is visited, with no filtering.
                to_storageContainer.userStorage.SaveUser(user, true);
            }, null, null);

            //copy hard tokens
            foreach (var token in from_storageContainer.hardTokenStorage.GetHardTokens())
            {
                // Every hard token is recreated in the target.
                to_storageContainer.hardTokenStorage.CreateHardToken(token);
            }

            //copy mrk
            foreach (MrkCompleteObject mrk in from_storageContainer.mrkStorage.LoadAllMrks(components.Select((c) => c.componentKey).Distinct().ToList()))
            {
                // Records are loaded for all distinct component keys and then filtered one by one
                // by their ComponentId, so records of non-API components are dropped.
                if (ComponentIsValidInStandaloneMode(mrk.ComponentId))
                {
                    // The realm key is rebuilt from the text form stored in the record.
                    to_storageContainer.mrkStorage.SaveMrk(RealmKey.FromText(mrk.UserRealm), mrk.UserName, mrk.ComponentId, mrk.ComponentType, mrk.Data);
                }
            }

            //copy ocs
            foreach (OcsCompleteObject ocs in from_storageContainer.ocsStorage.LoadAllOcss(components.Select((c) => c.componentKey).Distinct().ToList()))
            {
                if (ComponentIsValidInStandaloneMode(ocs.ComponentId))
                {
                    // Like mrk records, cache states keep user, component and type, and their
                    // realm key is rebuilt from text.
                    to_storageContainer.ocsStorage.SaveOcs(RealmKey.FromText(ocs.UserRealm), ocs.UserName, ocs.ComponentId, ocs.ComponentType, ocs.Data);
                }
            }
        }

        /// <summary>
        /// Accepts a key only if it starts with "API?" (ordinal-case, culture-sensitive
        /// StartsWith); a null key throws.
        /// </summary>
        private static bool ComponentIsValidInStandaloneMode(string key)
        {
            return key.StartsWith("API?"); //only api component is valid
        }

        private class ComponentInfo
        {
            /// <summary>
            /// The repository key the component was read under; identity providers and RADIUS
            /// clients are later selected by it.
            /// </summary>
            public string componentType;
            public string componentKey;
            /// <summary>
            /// The typed object from GetComponents, kept as object so that one list can hold every
            /// settings type.
            /// </summary>
            public object data;
        }

        /// <summary>
        /// Reads components per type with the serializable type that matches it; checks run in
        /// order, so "radius" and "identity_provider_connector" win over the IIS filter and
        /// settings flags.
        /// </summary>
        private static List<ComponentInfo> GetAllComponents(StorageContainer from_storageContainer)
        {
            List<ComponentInfo> result = new List<ComponentInfo>();
            // Every registered component type is queried; a type without components adds nothing.
            foreach (var componentTypeInfo in ComponentTypesRepository.Get())
            {
                if (componentTypeInfo.Key == "radius")
                {
                    // The callback runs once for each stored component of this type and adds it
                    // with its key.
                    from_storageContainer.settingsProvider.GetComponents<RadiusSettingsAccess.RadiusServerSettingsSerializable>(componentTypeInfo.Key, (key, data) =>
                    {
                        result.Add(new ComponentInfo() { componentType = componentTypeInfo.Key, componentKey = key, data = data });
                    });
                }
                else if (componentTypeInfo.Key == "identity_provider_connector")
                {
                    from_storageContainer.settingsProvider.GetComponents<IdentityProviderSettingsAccess.IdentityProviderServerSettingsSerializable>(componentTypeInfo.Key, (key, data) =>
                    {
                        result.Add(new ComponentInfo() { componentType = componentTypeInfo.Key, componentKey = key, data = data });
                    });
                }
                else if (componentTypeInfo.IsIisFilter)
                {
                    from_storageContainer.settingsProvider.GetComponents<IISFilterEnvironmentSettingsSerializable>(componentTypeInfo.Key, (key, data) =>
                    {
                        result.Add(new ComponentInfo() { componentType = componentTypeInfo.Key, componentKey = key, data = data });
                    });
                }
                else if (componentTypeInfo.HasComponentSettings)
                {
                    from_storageContainer.settingsProvider.GetComponents<WELVALIA.Core.Services.ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(componentTypeInfo.Key, (key, data) =>
                    {
                        result.Add(new ComponentInfo() { componentType = componentTypeInfo.Key, componentKey = key, data = data });
                    });
                }
                else
                {
                    // Every remaining type is read with the settings-free serializable type.
                    from_storageContainer.settingsProvider.GetComponents<WELVALIA.Core.Services.ComponentRegistration.ComponentRegistration_Generic_WithoutSettings.GenericMachineSettingsSerializable_WithoutSettings>(componentTypeInfo.Key, (key, data) =>
                    {
                        result.Add(new ComponentInfo() { componentType = componentTypeInfo.Key, componentKey = key, data = data });
                    });
                }
            }

            return result;
        }
    }
}
