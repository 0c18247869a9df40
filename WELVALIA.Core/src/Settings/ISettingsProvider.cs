/*
 * Gathers settings access behind one interface, grouped by kind: scoped key-value strings in old
 * and core forms, API consumer credentials of customer, component and web admin kinds, and
 * component records keyed by id and type. It also covers RADIUS clients and identity provider
 * configurations per server, invitations, and settings per component type. The generic component
 * methods let each caller choose the record type T it reads.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Exceptions;
using WELVALIA.Core.SettingsAccess;
using static WELVALIA.Core.SettingsAccess.ApiSettingsAccess;
using static WELVALIA.Core.SettingsAccess.CoreSettingsAccess;
using static WELVALIA.Core.SettingsAccess.RadiusSettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Services;
using static WELVALIA.Core.SettingsAccess.IdentityProviderSettingsAccess;
using static WELVALIA.Core.SettingsAccess.InvitationSettingsAccess;

namespace WELVALIA.Core.Settings
{
    public interface ISettingsProvider
    {
        /// <summary>
        /// Old and core settings have separate accessors with the same scope and key shape, and
        /// each caller picks one pair explicitly.
        /// </summary>
        string GetOld(string scope, string key);
        void SetOld(string scope, string key, string value);
        string GetCoreSetting(string scope, string key);
        void SetCoreSetting(string scope, string key, string value);
        IReadOnlyDictionary<string, string> GetAllCoreSettings(string scope);
        /// <summary>
        /// Returns every scope at once as a read-only outer dictionary of read-only key-value maps.
        /// </summary>
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> GetAllCoreSettings();
        void RemoveScope(string scope);

        /// <summary>
        /// There are three listings: all consumers, customer credentials only and component
        /// credentials only. Web admin credentials have a single lookup but no listing.
        /// </summary>
        IReadOnlyList<ApiConsumerSettingsSerializable> GetAllApiConsumers();
        IReadOnlyList<ApiConsumerSettingsSerializable> GetAllCustomerCredentials();
        IReadOnlyList<ApiConsumerSettingsSerializable> GetAllComponentCredentials();
        ApiConsumerSettingsSerializable GetCustomerCredentials(string apiUserName);
        ApiConsumerSettingsSerializable GetWebAdminCredentials(string apiUserName);
        ApiConsumerSettingsSerializable GetComponentCredentials(string apiUserName);
        ApiConsumerSettingsSerializable GetCustomerAndComponentCredentialsByUsername(string username, bool includeComponentCred);
        /// <summary>
        /// Add and update take one shared type for every credential kind, while deletion has a
        /// separate method per kind.
        /// </summary>
        void AddApiConsumer(ApiConsumerSettingsSerializable apiConsumerSettingsSerializable);
        void UpdateApiConsumer(ApiConsumerSettingsSerializable apiConsumerSettingsSerializable);
        void DeleteCustomerApiConsumer(string apiUserName);
        void DeleteComponentApiConsumer(string apiUserName);
        void DeleteWebAdminApiConsumer(string apiUserName);

        string FindByMachineName(string componentId, string componentType);
        T GetComponent<T>(string componentId, string componentType);
        void GetComponentSettingsToMigrate(string componentType, out bool? enabled, out bool? allowNon2FA);
        /// <summary>
        /// Hands each record to a callback taking a string and a T, instead of returning a
        /// collection.
        /// </summary>
        void GetComponents<T>(string componentType, Action<string, T> callback);
        int GetComponentCount<T>(string componentType);
        void SetComponent(string componentId, string componentType, object data);
        bool RemoveComponent(string componentId, string componentType);

        /// <summary>
        /// RADIUS clients and identity provider configurations follow one pattern: each entry is
        /// keyed by its own id plus a server id, and listing is per server.
        /// </summary>
        RadiusClientSettingsSerializable GetRadiusClient(string clientId, string serverId);
        void SetRadiusClient(string clientId, string serverId, RadiusClientSettingsSerializable data);
        void RemoveRadiusClient(string clientId, string serverId);
        IReadOnlyList<RadiusClientSettingsSerializable> GetRadiusClientList(string serverId);

        IdentityProviderConfigurationSerializable GetIdentityProviderConfiguration(string configurationId, string serverId);
        void SetIdentityProviderConfiguration(string configurationId, string serverId, IdentityProviderConfigurationSerializable data);
        void RemoveIdentityProviderConfiguration(string configurationId, string serverId);
        IReadOnlyList<IdentityProviderConfigurationSerializable> GetIdentityProviderConfigurationList(string serverId);

        InvitationSerializable GetInvitation(string name);
        /// <summary>
        /// Lookup by code returns a list, so one code can match several invitations, unlike lookup
        /// by name.
        /// </summary>
        IReadOnlyList<InvitationSerializable> GetInvitationsByCode(string code);
        void SetInvitation(InvitationSerializable data);
        IReadOnlyList<InvitationSerializable> GetInvitations();

        SettingsAccess.ComponentTypeSettingsAccess.ComponentTypeSettingsSerializable GetComponentTypeSettings(string componentType);
        void SetComponentTypeSettings(string componentType, SettingsAccess.ComponentTypeSettingsAccess.ComponentTypeSettingsSerializable data);
    }
}
