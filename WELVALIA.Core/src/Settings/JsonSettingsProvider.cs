/*
 * Stores and reads the program's settings through a JsonSettingsWithCaching store built from an
 * ISettingsStorage, addressing each value by a scope string and a key. Construction runs three
 * upgrade steps in a fixed order: it stamps a data version, gives RADIUS servers a settings key,
 * and once upper-cases web admin API usernames. Most data is kept as whole collections under one
 * scope and key: API consumers, invitations, RADIUS servers with nested clients, per-type
 * component dictionaries, and identity provider configurations per connector. Writers take an
 * ObjectsLocking scope for that scope and key, read the collection, pass it through
 * CacheUtils.WillBeModified_* before editing, and write the whole collection back. Component calls
 * map a component type to a scope, key and element type, while component type options are split
 * between a JSON blob, older raw keys and a whitelist bitmask.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Newtonsoft.Json;

using WELVALIA.Core.Locking;
using WELVALIA.Core.SettingsAccess;
using static WELVALIA.Core.SettingsAccess.ApiSettingsAccess;
using static WELVALIA.Core.SettingsAccess.ComponentTypeSettingsAccess;
using static WELVALIA.Core.SettingsAccess.IdentityProviderSettingsAccess;
using static WELVALIA.Core.SettingsAccess.InvitationSettingsAccess;
using static WELVALIA.Core.SettingsAccess.RadiusSettingsAccess;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.StringEnums;

using Force.DeepCloner;

using NLog;

using PhoneNumbers;

using ComponentRegistration = WELVALIA.Core.Services.ComponentRegistration;

namespace WELVALIA.Core.Settings
{
    /// <summary>
    /// The component operations (set, get, find, count, list, remove) each repeat the same
    /// type-to-storage mapping, so moving where a component type is stored means changing all of
    /// them together.
    /// </summary>
    public class JsonSettingsProvider : ISettingsProvider
    {
        /// <summary>
        /// Class-wide NLog logger; the upgrade and migration steps report their progress at Trace
        /// level.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The provider's only state; all settings reads and writes here go through this store,
        /// directly or through other members.
        /// </summary>
        private JsonSettingsWithCaching settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonSettingsProvider" /> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        public JsonSettingsProvider(ISettingsStorage storage)
        {
            // The store must exist before the upgrade steps below, which all read and write
            // through it.
            this.settings = new JsonSettingsWithCaching(storage);

            // Runs first because it tests settings.IsEmpty(); NormalizeWebAdminApiUsernames ends
            // by writing its upgrade flag, so running that earlier could make a fresh store look
            // non-empty and get data version 0 instead of 10.
            HandleDataVersion();
            // Runs on each construction and rewrites the RADIUS server list only when some server
            // still lacks a SettingsKey.
            AddSettingsKeyToRadiusServers();
            // Guarded by its own upgrade flag, so its changes are applied once per store.
            NormalizeWebAdminApiUsernames();
        }

        /// <summary>
        /// Sets the web admin API username to upper case.
        /// </summary>
        private void NormalizeWebAdminApiUsernames()
        {
            // The flag value "1" marks the upgrade as done; once it is set, later constructions
            // return here without reading the consumer list.
            if (GetCoreSetting("alrilixUpgradeFlags", "upgradeFlagWebAdminApi") == "1") return;

            Logger.Trace("Fixing web admin API");
            var apiConsumers = GetAllApiConsumersInternal();
            // Stays null until the first consumer needs a change, so an upgrade that changes
            // nothing writes no consumer list, only the flag.
            List<ApiConsumerSettingsSerializable> updatedApiConsumers = null;
            for (int i = 0; i < apiConsumers.Count; i++)
            {
                var apiConsumer = apiConsumers[i];
                // Only WebAdminCredentials entries are normalized; customer and component
                // credentials keep their usernames and flags.
                if (apiConsumer.Type != CredentialsType.WebAdminCredentials) continue;

                string upper = apiConsumer.ApiUsername.ToUpperInvariant();
                // An entry is left alone only when it is already upper case and already disabled
                // for the auth API; otherwise both fixes are applied together. Example: "admin"
                // with EnabledForAuthApi false becomes "ADMIN", false; "ADMIN" with
                // EnabledForAuthApi true keeps its name but is set to false.
                if (apiConsumer.ApiUsername == upper
                    && !apiConsumer.EnabledForAuthApi)
                    continue;

                Logger.Trace("Fixing web admin API for: " + apiConsumer.ApiUsername);
                if (updatedApiConsumers == null)
                {
                    // Created once, on the first change, and kept index-aligned with apiConsumers
                    // so that position i below replaces the same consumer.
                    updatedApiConsumers = CacheUtils.WillBeModified_CollectionShallowCopy(apiConsumers);
                }
                // Edits are made on the object returned by WillBeModified_DeepCopy, which takes
                // the place of entry i in the new list; the entry in apiConsumers is not written
                // to.
                var updatedApiConsumer = CacheUtils.WillBeModified_DeepCopy(apiConsumer);
                updatedApiConsumers[i] = updatedApiConsumer;
                updatedApiConsumer.ApiUsername = upper;
                updatedApiConsumer.EnabledForAuthApi = false;
            }

            if (updatedApiConsumers != null)
            {
                // The whole collection is written back in one call, replacing the stored
                // api_consumers value.
                ClearAndSetAllApiConsumers(updatedApiConsumers);
            }
            // Set after the write, so an exception while saving the consumers leaves the flag
            // unset and the upgrade runs again on the next construction.
            SetCoreSetting("alrilixUpgradeFlags", "upgradeFlagWebAdminApi", "1");
        }

        /// <summary>
        /// Handles the setting storage data version.
        /// </summary>
        private void HandleDataVersion()
        {
            // Version and compatibility markers go in the Alrilix scope; on an empty store both are
            // set to 10.
            if (settings.IsEmpty())
            {
                // Reached only when nothing is stored yet; both markers are written as
                // invariant-culture strings.
                Logger.Debug("Setting storage was empty, writing our version.");
                settings.SetRawString(SettingsScope.Core.GetStringValue(),
                    "DataVersion",
                    10.ToString(CultureInfo.InvariantCulture));
                settings.SetRawString(SettingsScope.Core.GetStringValue(),
                    "DataCompatibility",
                    10.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // A non-empty store without DataVersion gets both markers set to 0; a store that
                // already has DataVersion is not touched here, even if DataCompatibility is
                // missing.
                if (settings.GetRawString(SettingsScope.Core.GetStringValue(), "DataVersion") == null)
                {
                    Logger.Trace(
                        "Data version not set yet, but some settings exist, setting 0 (< 2.7), because the settings had to be created by some version < 2.7 (which did not store data version)");
                    settings.SetRawString(SettingsScope.Core.GetStringValue(), "DataVersion", 0.ToString(CultureInfo.InvariantCulture));
                    settings.SetRawString(SettingsScope.Core.GetStringValue(),
                        "DataCompatibility",
                        0.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Add settings key to radius servers
        /// </summary>
        private void AddSettingsKeyToRadiusServers()
        {
            Logger.Trace("Adding settings key to RADIUS servers");
            List<RadiusServerSettingsSerializable> servers =
                settings.GetCollection<List<RadiusServerSettingsSerializable>>(
                    SettingsScope.RADIUS.GetStringValue(), "Servers");
            Logger.Trace("Updating servers data");
            bool needsUpdate = false;
            // Servers whose SettingsKey is null take it from HostName_Old; the objects are edited
            // as returned by GetCollection and then saved as one list.
            foreach (RadiusServerSettingsSerializable server in servers)
            {
                if (server.SettingsKey == null)
                {
                    server.SettingsKey = server.HostName_Old;
                    Logger.Trace("Creating default settings key for server: {0}", server.HostName_Old);
                    needsUpdate = true;
                }
            }

            // Nothing is written when all servers already had a key, so repeated constructions
            // leave the stored list as it is.
            if (needsUpdate)
            {
                settings.SetCollection(SettingsScope.RADIUS.GetStringValue(),
                    "Servers", servers);
            }
        }

        /// <summary>
        /// Gets the old value.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public string GetOld(string scope, string key)
        {
            // Raw access to any scope and key, with no CoreSettingsCheck validation.
            return settings.GetRawString(scope, key);
        }

        /// <summary>
        /// Sets the old value.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetOld(string scope, string key, string value)
        {
            // Writes the raw string with no validation of scope or key and no lock.
            settings.SetRawString(scope, key, value);
        }

        /// <summary>
        /// Gets the core setting.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public string GetCoreSetting(string scope, string key)
        {
            // CoreSettingsCheck.CheckCoreSetting runs before the read; if it throws, the exception
            // reaches the caller and nothing is read.
            CoreSettingsCheck.CheckCoreSetting(scope, key);
            return settings.GetRawString(scope, key);
        }

        /// <summary>
        /// Sets the core setting.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetCoreSetting(string scope, string key, string value)
        {
            // The check comes before the write, so a rejected scope or key leaves the store
            // unchanged.
            CoreSettingsCheck.CheckCoreSetting(scope, key);
            settings.SetRawString(scope, key, value);
        }

        /// <summary>
        /// Gets all core settings.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <returns></returns>
        public IReadOnlyDictionary<string, string> GetAllCoreSettings(string scope)
        {
            // All raw values of the scope are read first, then passed through
            // CoreSettingsCheck.FilterScope, whose result is what the caller receives.
            return CoreSettingsCheck.FilterScope(scope, settings.GetAll(scope));
        }

        /// <summary>
        /// Gets all core settings.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> GetAllCoreSettings()
        {
            // Reads all scopes at once and returns the nested dictionary after
            // CoreSettingsCheck.Filter.
            return CoreSettingsCheck.Filter(settings.GetAll());
        }

        /// <summary>
        /// Removes the scope.
        /// </summary>
        /// <param name="scope">The scope.</param>
        public void RemoveScope(string scope)
        {
            // Removes the whole scope directly, with no core-settings check and no lock.
            settings.RemoveScope(scope);
        }

        /// <summary>
        /// Gets all API consumers.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ApiConsumerSettingsSerializable> GetAllApiConsumers()
        {
            // Returns the same list as GetAllApiConsumersInternal, without filtering by credential
            // type.
            return GetAllApiConsumersInternal();
        }

        /// <summary>
        /// Gets all API consumers.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ApiConsumerSettingsSerializable> GetAllApiConsumersInternal()
        {
            // All credential types share one collection under the AuthApi scope and key
            // api_consumers; the Type field tells them apart, and the add, update and delete
            // methods treat the pair (Type, ApiUsername) as an entry's identity.
            return settings.GetCollection<List<ApiConsumerSettingsSerializable>>(
                SettingsScope.AuthApi.GetStringValue(),
                "api_consumers");
        }

        /// <summary>
        /// Gets all the customer credentials.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ApiConsumerSettingsSerializable> GetAllCustomerCredentials()
        {
            // ToList builds a new list on each call holding only customer credentials; when none
            // exist the result is an empty list, not null.
            return GetAllApiConsumersInternal().Where(o => { return o.Type == CredentialsType.CustomerCredentials; }).ToList();
        }

        /// <summary>
        /// Gets all the component customer credentials.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<ApiConsumerSettingsSerializable> GetAllComponentCredentials()
        {
            // Same filtering as GetAllCustomerCredentials, restricted to component credentials.
            return GetAllApiConsumersInternal().Where(o => { return o.Type == CredentialsType.ComponentCredentials; }).ToList();
        }

        /// <summary>
        /// Clears the and sets all API consumers.
        /// </summary>
        /// <param name="apiConsumerSettings">The API consumer settings.</param>
        private void ClearAndSetAllApiConsumers(List<ApiConsumerSettingsSerializable> apiConsumerSettings)
        {
            // Replaces the stored api_consumers collection with the given list; the add, update
            // and delete methods call it inside the same ObjectsLocking scope as their read.
            settings.SetCollection(SettingsScope.AuthApi.GetStringValue(),
                "api_consumers", apiConsumerSettings);
        }

        /// <summary>
        /// Gets all the customer API  credentials by api user name.
        /// </summary>
        /// <param name="apiUserName">Name of the API user.</param>
        /// <returns></returns>
        public ApiConsumerSettingsSerializable GetCustomerCredentials(string apiUserName)
        {
            // The username comparison is ordinal and case-sensitive, and the first matching
            // customer credential is taken.
            var consumer = GetAllApiConsumersInternal().Where(o =>
            {
                return o.Type == CredentialsType.CustomerCredentials && o.ApiUsername == apiUserName;
            }).FirstOrDefault();

            if (consumer == null)
            {
                // A missing consumer throws WelvaliaItemNotFoundException rather than returning
                // null.
                throw WelvaliaItemNotFoundException.Create("ApiConsumer - ComponentCredentials", apiUserName);
            }
            return consumer;
        }

        /// <summary>
        /// Gets all the customer API  credentials by api user name.
        /// </summary>
        /// <param name="apiUserName">Name of the API user.</param>
        /// <returns></returns>
        public ApiConsumerSettingsSerializable GetWebAdminCredentials(string apiUserName)
        {
            // Exact, case-sensitive match; the constructor upgrade upper-cased the web admin
            // usernames stored at that time, while AddApiConsumer stores names as given.
            var consumer = GetAllApiConsumersInternal().Where(o =>
            {
                return o.Type == CredentialsType.WebAdminCredentials && o.ApiUsername == apiUserName;
            }).FirstOrDefault();

            if (consumer == null)
            {
                throw WelvaliaItemNotFoundException.Create("ApiConsumer - ComponentCredentials", apiUserName);
            }
            return consumer;
        }

        /// <summary>
        /// Gets all the component API customer credentials by api user name.
        /// </summary>
        /// <param name="apiUserName">Name of the API user.</param>
        /// <returns></returns>
        public ApiConsumerSettingsSerializable GetComponentCredentials(string apiUserName)
        {
            // Lookup restricted to ComponentCredentials with an exact username match; no match
            // throws.
            var consumer = GetAllApiConsumersInternal().Where(o =>
            {
                return o.Type == CredentialsType.ComponentCredentials && o.ApiUsername == apiUserName;
            }).FirstOrDefault();

            if (consumer == null)
            {
                throw WelvaliaItemNotFoundException.Create("ApiConsumer - ComponentCredentials", apiUserName);
            }
            return consumer;
        }

        /// <summary>
        /// Gets all the customer API and component API customer credentials by api user name.
        /// </summary>
        /// <param name="apiUserName">Name of the API user.</param>
        /// <param name="includeComponentCred">Indicates whether to include component credentials.</param>
        /// <returns></returns>
        public ApiConsumerSettingsSerializable GetCustomerAndComponentCredentialsByUsername(string apiUserName, bool includeComponentCred)
        {
            // filtr component and customer according to General core settings
            var coreSettings = new CoreSettingsAccess(this);
            // Customer credentials take part only when the API is enabled in the general core
            // settings, read through a CoreSettingsAccess over this provider.
            bool includeCustomerCred = coreSettings.GetApiEnabled();

            // With neither credential type allowed, returns null without reading the consumer
            // list.
            if (!includeComponentCred && !includeCustomerCred)
            {
                return null;
            }
            // && binds tighter than ||, so an entry matches when it is an allowed component
            // credential or an allowed customer credential and in both cases has the exact
            // username. Example: includeComponentCred true, API disabled, and only a customer
            // entry with that name gives null. Unlike GetCustomerCredentials, no match returns
            // null instead of throwing.
            return GetAllApiConsumers()
                .Where(o => (includeComponentCred && o.Type == CredentialsType.ComponentCredentials ||
                             includeCustomerCred && o.Type == CredentialsType.CustomerCredentials) &&
                            o.ApiUsername == apiUserName
                )
                .FirstOrDefault();
        }

        /// <summary>
        /// Adds the API consumer.
        /// </summary>
        /// <param name="apiConsumerSettingsSerializable">The API consumer settings serializable.</param>
        public void AddApiConsumer(ApiConsumerSettingsSerializable apiConsumerSettingsSerializable)
        {
            // The update and delete methods take the same ObjectsLocking key (AuthApi,
            // api_consumers), and the duplicate check, append and write all happen inside it.
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(SettingsScope.AuthApi.GetStringValue(),
                       "api_consumers"))
            {
                var all = GetAllApiConsumersInternal();
                // Duplicates are judged on Type and ApiUsername together, so the same username can
                // exist once per credential type.
                var consumer = all.Where(o =>
                {
                    return o.Type == apiConsumerSettingsSerializable.Type && o.ApiUsername == apiConsumerSettingsSerializable.ApiUsername;;
                }).FirstOrDefault();

                if (consumer != null)
                {
                    // An existing pair throws WelvaliaItemExistsException and nothing is written.
                    throw WelvaliaItemExistsException.Create("ApiConsumer", apiConsumerSettingsSerializable.ApiUsername);
                }
                // The new consumer is appended to the list returned by
                // WillBeModified_CollectionShallowCopy, and that list replaces the stored one.
                var newApiConsumers = CacheUtils.WillBeModified_CollectionShallowCopy(all);
                newApiConsumers.Add(apiConsumerSettingsSerializable);
                ClearAndSetAllApiConsumers(newApiConsumers);
            }
        }

        /// <summary>
        /// Updates the API consumer.
        /// </summary>
        /// <param name="apiConsumerSettingsSerializable">The API consumer settings serializable.</param>
        public void UpdateApiConsumer(ApiConsumerSettingsSerializable apiConsumerSettingsSerializable)
        {
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(SettingsScope.AuthApi.GetStringValue(),
                       "api_consumers"))
            {
                var all = GetAllApiConsumersInternal();
                // The index is searched in updatedList but the entry is read from all at that
                // index, so the two lists must hold the same consumers in the same order.
                var updatedList = CacheUtils.WillBeModified_CollectionShallowCopy(all);
                var consumer = updatedList.FindIndex(o =>
                {
                    return o.Type == apiConsumerSettingsSerializable.Type && o.ApiUsername == apiConsumerSettingsSerializable.ApiUsername;
                });

                // No entry with the same Type and ApiUsername throws
                // WelvaliaItemNotFoundException; this method never inserts.
                if (consumer == -1)
                {
                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiConsumerSettingsSerializable.ApiUsername);
                }
                // The stored entry passed through WillBeModified_DeepCopy takes its slot in
                // updatedList and receives the fields listed next; ApiUsername is not copied
                // because it is the match key, and any field not listed keeps its stored value.
                var newItem = CacheUtils.WillBeModified_DeepCopy(all[consumer]);
                updatedList[consumer] = newItem;
                newItem.ApiPassword = apiConsumerSettingsSerializable.ApiPassword;
                newItem.ApiPasswordSalt = apiConsumerSettingsSerializable.ApiPasswordSalt;
                newItem.CoreComputer = apiConsumerSettingsSerializable.CoreComputer;
                newItem.EnabledForAuthApi = apiConsumerSettingsSerializable.EnabledForAuthApi;
                newItem.EnabledForManagementApi = apiConsumerSettingsSerializable.EnabledForManagementApi;
                newItem.InvitationName = apiConsumerSettingsSerializable.InvitationName;
                newItem.Name = apiConsumerSettingsSerializable.Name;
                newItem.Type = apiConsumerSettingsSerializable.Type;
                newItem.JwtTokens = apiConsumerSettingsSerializable.JwtTokens;
                // The whole list is written while still inside the lock.
                ClearAndSetAllApiConsumers(updatedList);
            }
        }

        /// <summary>
        /// Deletes the customer API consumer by user name.
        /// </summary>
        /// <param name="apiUserName">Name of the API user.</param>
        public void DeleteCustomerApiConsumer(string apiUserName)
        {
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(SettingsScope.AuthApi.GetStringValue(),
                       "api_consumers"))
            {
                var all = GetAllApiConsumersInternal();
                // Only a customer credential with the exact username qualifies; a component or web
                // admin entry of the same name is not deleted and leads to not-found.
                var consumer = all.Where(o =>
                {
                    return o.Type == CredentialsType.CustomerCredentials && o.ApiUsername == apiUserName;
                }).FirstOrDefault();

                if (consumer == null)
                {
                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiUserName);
                }
                var updatedCollection = CacheUtils.WillBeModified_CollectionShallowCopy(all);
                // List.Remove drops the first element equal to the found entry from the list
                // returned by WillBeModified_CollectionShallowCopy, which is then saved.
                updatedCollection.Remove(consumer);
                ClearAndSetAllApiConsumers(updatedCollection);
            }
        }

        /// <summary>
        /// Deletes the component API consumer by user name.
        /// </summary>
        /// <param name="apiUserName">Name of the API user.</param>
        public void DeleteComponentApiConsumer(string apiUserName)
        {
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(SettingsScope.AuthApi.GetStringValue(),
                       "api_consumers"))
            {
                var all = GetAllApiConsumersInternal();
                // Same sequence as DeleteCustomerApiConsumer, restricted to component credentials.
                var consumer = all.Where(o =>
                {
                    return o.Type == CredentialsType.ComponentCredentials && o.ApiUsername == apiUserName;
                }).FirstOrDefault();

                if (consumer == null)
                {
                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiUserName);
                }
                var updatedCollection = CacheUtils.WillBeModified_CollectionShallowCopy(all);
                updatedCollection.Remove(consumer);
                ClearAndSetAllApiConsumers(updatedCollection);
            }
        }

        /// <summary>
        /// Deletes the web admin API consumer by user name.
        /// </summary>
        /// <param name="apiUserName">Name of the API user.</param>
        public void DeleteWebAdminApiConsumer(string apiUserName)
        {
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(SettingsScope.AuthApi.GetStringValue(),
                       "api_consumers"))
            {
                var all = GetAllApiConsumersInternal();
                // Same sequence, restricted to web admin credentials; the username match is
                // case-sensitive.
                var consumer = all.Where(o =>
                {
                    return o.Type == CredentialsType.WebAdminCredentials && o.ApiUsername == apiUserName;
                }).FirstOrDefault();

                if (consumer == null)
                {
                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiUserName);
                }
                var updatedCollection = CacheUtils.WillBeModified_CollectionShallowCopy(all);
                updatedCollection.Remove(consumer);
                ClearAndSetAllApiConsumers(updatedCollection);
            }
        }

        /// <summary>
        /// Sets the radius component internal.
        /// </summary>
        /// <param name="componentId">The component id.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="data">The data.</param>
        private void SetRadiusComponentInternal(string componentId, string componentType, RadiusServerSettingsSerializable data)
        {
            // RADIUS servers are kept as a list, not a dictionary, under the RADIUS scope and key
            // Servers, and each server is identified by its SettingsKey.
            SettingsScope scope = SettingsScope.RADIUS;
            string settingsKey = "Servers";

            // The RADIUS client methods lock the same scope and key, because clients are stored
            // inside the server objects of this list.
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(scope.GetStringValue(), settingsKey))
            {
                List<RadiusServerSettingsSerializable> allData =
                    settings.GetCollection<List<RadiusServerSettingsSerializable>>(scope.GetStringValue(), settingsKey);
                allData = CacheUtils.WillBeModified_CollectionShallowCopy(allData);

                // Matches on data.SettingsKey with an ordinal, case-sensitive comparison;
                // data.SettingsKey must not be null because Equals is called on it. A match is
                // replaced whole, which also replaces that server's Clients with whatever data
                // carries.
                int indexForComponent = allData.FindIndex(s => data.SettingsKey.Equals(s.SettingsKey, StringComparison.Ordinal));
                if (indexForComponent != -1)
                {
                    allData[indexForComponent] = data;
                }
                else
                {
                    // No server has that key, so data is appended as a new server.
                    allData.Add(data);
                }

                settings.SetCollection(scope.GetStringValue(), settingsKey, allData);
            }
        }

        /// <summary>
        /// Sets the component.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingsScope">The settings scope.</param>
        /// <param name="settingsKey">The settings key.</param>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="data">The data.</param>
        /// <param name="isIIS">if set to <c>true</c> [is iis].</param>
        private void SetComponentInternal<T>(string settingsScope, string settingsKey, string componentId, string componentType, object data,
            bool isIIS = false)
        {
            // The read, change and write of this component dictionary happen inside one
            // ObjectsLocking scope for this scope and key, the same one RemoveComponentInternal
            // takes.
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(settingsScope, settingsKey))
            {
                Dictionary<string, T> allData =
                    settings.GetCollection<Dictionary<string, T>>(settingsScope, settingsKey);
                allData = CacheUtils.WillBeModified_CollectionShallowCopy(allData);

                string key = componentId;
                // The cast throws InvalidCastException when data is not a T, before anything is
                // written.
                T d = (T) data;
                if (isIIS)
                {
                    // IIS filter entries of several component types share one dictionary, so the
                    // id gets the type's web app key as a suffix. Example: id "srv1" with web app
                    // key k is stored as "srv1_k".
                    key = ToIisSettingsKey(componentType, key);
                }

                // Upsert: an existing key is overwritten, a new key is added.
                if (allData.ContainsKey(key))
                {
                    allData[key] = d;
                }
                else
                {
                    allData.Add(key, d);
                }

                settings.SetCollection(settingsScope, settingsKey, allData);
            }
        }

        /// <summary>
        /// Sets the component.
        /// </summary>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="data">The data.</param>
        public void SetComponent(string componentId, string componentType, object data)
        {
            // The scope derived from the component type selects the storage layout; each case
            // returns, so only scopes not listed reach the fallback below.
            SettingsScope scope = componentType.ToSettingsScope();
            switch (scope)
            {
                case SettingsScope.WindowsLocalCredentialProvider:
                    // This covers all the classic components

                    SetComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        scope.GetStringValue(),
                        "credential_provider_machines",
                        componentId, componentType, data);
                    return;
                // RDP credential provider machines go to the IISFilter scope under
                // credential_provider_machines, a key separate from iis_filter_environments; the
                // get, find, count and remove paths read the same location.
                case SettingsScope.RDPCredentialProvider:
                    // This covers all the classic components
                    SetComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        SettingsScope.IISFilter.GetStringValue(),
                        "credential_provider_machines",
                        componentId, componentType, data);
                    return;
                // The only case that passes true, so the id is stored with the web app key suffix.
                case SettingsScope.IISFilter:
                    SetComponentInternal<ComponentRegistration.ComponentRegistration_IISFilter.IISFilterEnvironmentSettingsSerializable>(
                        scope.GetStringValue(),
                        "iis_filter_environments",
                        componentId, componentType, data, true);
                    return;
                case SettingsScope.ADFSAdapter:
                    SetComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        scope.GetStringValue(),
                        "adfs_adapter_machines",
                        componentId, componentType, data, false);
                    return;
                // The cast to RadiusServerSettingsSerializable throws InvalidCastException for
                // other data types.
                case SettingsScope.RADIUS:
                    // This covers the single instance "radius_server" and multiple instance "radius_client"
                    SetRadiusComponentInternal(componentId, componentType, (RadiusServerSettingsSerializable) data);
                    return;
            }

            // Scopes not handled above use the component type string itself as the settings key;
            // identity_provider_connector is tested first and has its own element type.
            if (componentType == "identity_provider_connector")
            {
                // There can only be one instance of "identity_provider_connector"
                SetComponentInternal<IdentityProviderServerSettingsSerializable>(scope.GetStringValue(), componentType,
                    componentId, componentType, data);
            }
            else if (ComponentTypesRepository.Get().Single(t => t.Key == componentType).HasComponentSettings)
            {
                // ComponentTypesRepository must hold exactly one entry with this key, or Single
                // throws. HasComponentSettings chooses between the with-settings and
                // without-settings element types, and the find and remove paths choose the same
                // way.
                SetComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                    scope.GetStringValue(), componentType, componentId, componentType, data);
            }
            else
            {
                SetComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithoutSettings.GenericMachineSettingsSerializable_WithoutSettings>(
                    scope.GetStringValue(), componentType, componentId, componentType, data);
            }
        }

        /// <summary>
        /// Finds the component id by machine name.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingsScope">The settings scope.</param>
        /// <param name="settingsKey">The settings key.</param>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="isIis">if set to <c>true</c> [is iis].</param>
        /// <returns></returns>
        private string FindComponentIdByMachineNameInternal<T>(string settingsScope, string settingsKey, string machineName, string componentType, bool isIis = false)
        {
            // Read-only lookup, so no lock is taken and no copy is made.
            Dictionary<string, T> allData = settings.GetCollection<Dictionary<string, T>>(settingsScope, settingsKey);

            string key = machineName;
            if (isIis)
            {
                // The search key gets the same web app key suffix that SetComponentInternal adds
                // on write.
                key = ToIisSettingsKey(componentType, key);
            }

            // Keys are compared ignoring case, and the stored key's own spelling is returned.
            // FirstOrDefault on key-value pairs yields a default pair whose Key is null when
            // nothing matches, which is what the null test detects.
            var resKey = allData.FirstOrDefault(c => { return c.Key.Equals(key, StringComparison.OrdinalIgnoreCase); }).Key;
            if (resKey != null)
            {
                if (isIis)
                {
                    // Strips the suffix again. Example: stored "SRV1_k" and searched "srv1"
                    // compare as "srv1_k", and "SRV1" is returned.
                    resKey = FromIisSettingsKey(resKey);
                }
                return resKey;
            }

            return null;
        }

        /// <summary>
        /// Finds the radius component id by machine name internal.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <returns></returns>
        private string FindRadiusComponentIdByMachineNameInternal(string machineName)
        {
            // Case-insensitive match on SettingsKey that returns the stored spelling;
            // SingleOrDefault throws InvalidOperationException when two servers match, for example
            // keys differing only in case, and a server with a null SettingsKey makes Equals
            // throw.
            var res = settings.GetCollection<List<RadiusServerSettingsSerializable>>(SettingsScope.RADIUS.GetStringValue(),
                    "Servers")
                .SingleOrDefault(c => { return c.SettingsKey.Equals(machineName, StringComparison.OrdinalIgnoreCase); });

            if (res != null)
            {
                return res.SettingsKey;
            }

            return null;
        }

        /// <summary>
        /// Finds the component id by machine name.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <returns></returns>
        public string FindByMachineName(string machineName, string componentType)
        {
            // Uses the same scope-to-location mapping as SetComponent and returns null when no
            // component matches.
            SettingsScope scope = componentType.ToSettingsScope();

            switch (scope)
            {
                case SettingsScope.WindowsLocalCredentialProvider:
                    return FindComponentIdByMachineNameInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        scope.GetStringValue(),
                        "credential_provider_machines",
                        machineName, componentType);
                case SettingsScope.RDPCredentialProvider:
                    return FindComponentIdByMachineNameInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        SettingsScope.IISFilter.GetStringValue(),
                        "credential_provider_machines",
                        machineName, componentType);
                case SettingsScope.IISFilter:
                    // IIS lookups match only keys carrying this type's web app key suffix, so a
                    // machine registered for two IIS types is found separately for each type.
                    return FindComponentIdByMachineNameInternal<ComponentRegistration.ComponentRegistration_IISFilter.IISFilterEnvironmentSettingsSerializable>(
                        scope.GetStringValue(),
                        "iis_filter_environments",
                        machineName, componentType, true);
                case SettingsScope.ADFSAdapter:
                    return FindComponentIdByMachineNameInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        scope.GetStringValue(),
                        "adfs_adapter_machines",
                        machineName, componentType);
                case SettingsScope.RADIUS:
                    // RADIUS servers are found by their SettingsKey rather than by a dictionary
                    // key.
                    return FindRadiusComponentIdByMachineNameInternal(machineName);

            }

            if (componentType == "identity_provider_connector")
            {
                return FindComponentIdByMachineNameInternal<IdentityProviderServerSettingsSerializable>(scope.GetStringValue(),
                    componentType, machineName, componentType);
            }
            else if (ComponentTypesRepository.Get().Single(t=>t.Key == componentType).HasComponentSettings)
            {
                // Same element-type choice as in SetComponent, with the same Single lookup that
                // throws for an unregistered type.
                return FindComponentIdByMachineNameInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                    scope.GetStringValue(),
                    componentType, machineName, componentType);
            }
            else
            {
                return FindComponentIdByMachineNameInternal<ComponentRegistration.ComponentRegistration_Generic_WithoutSettings.GenericMachineSettingsSerializable_WithoutSettings>(
                    scope.GetStringValue(),
                    componentType, machineName, componentType);
            }
        }

        /// <summary>
        /// Gets the radius component internal.
        /// </summary>
        /// <param name="componentId">The component id.</param>
        /// <returns></returns>
        private object GetRadiusComponentInternal(string componentId)
        {
            // Exact ordinal match on SettingsKey; Find returns null when no server matches, and
            // componentId must not be null.
            return settings.GetCollection<List<RadiusServerSettingsSerializable>>(SettingsScope.RADIUS.GetStringValue(),
                    "Servers")
                .Find(s => { return componentId.Equals(s.SettingsKey, StringComparison.Ordinal); });
        }

        /// <summary>
        /// Gets the radius components internal.
        /// </summary>
        /// <param name="callback">The callback.</param>
        private void GetRadiusComponentsInternal(Action<string, RadiusServerSettingsSerializable> callback)
        {
            // Calls back once per server, in list order, with its SettingsKey as the id.
            foreach (var radiusServer in settings.GetCollection<List<RadiusServerSettingsSerializable>>(SettingsScope.RADIUS.GetStringValue(),
                         "Servers"))
            {
                callback(radiusServer.SettingsKey, radiusServer);
            }
        }

        /// <summary>
        /// Gets the radius component count internal.
        /// </summary>
        /// <returns></returns>
        private int GetRadiusComponentCountInternal()
        {
            // Counts servers only; RADIUS clients nested inside them are not counted.
            return
                settings.GetCollection<List<RadiusServerSettingsSerializable>>(SettingsScope.RADIUS.GetStringValue(),
                    "Servers").Count;
        }

        /// <summary>
        /// Gets the component internal.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingsScope">The settings scope.</param>
        /// <param name="settingsKey">The settings key.</param>
        /// <param name="componentId">The component id.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="isIis">if set to <c>true</c> [is iis].</param>
        /// <returns></returns>
        private object GetComponentInternal<T>(string settingsScope, string settingsKey, string componentId, string componentType, bool isIis = false)
        {
            // Returns the stored element as object, or null when the key is absent; this is an
            // exact key lookup, unlike the case-insensitive search in
            // FindComponentIdByMachineNameInternal.
            Dictionary<string, T> allData = settings.GetCollection<Dictionary<string, T>>(settingsScope, settingsKey);

            string key = componentId;
            if (isIis)
            {
                key = ToIisSettingsKey(componentType, key);
            }

            if (allData.ContainsKey(key))
            {
                return allData[key];
            }
            return null;
        }

        /// <summary>
        /// Gets the components internal.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingsScope">The settings scope.</param>
        /// <param name="settingsKey">The settings key.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="isIis">if set to <c>true</c> [is iis].</param>
        /// <param name="callback">The callback.</param>
        private void GetComponentsInternal<T>(string settingsScope, string settingsKey, string componentType, bool isIis, Action<string, T> callback)
        {
            Dictionary<string, T> allData = settings.GetCollection<Dictionary<string, T>>(settingsScope, settingsKey);

            foreach (var keyValuePair in allData)
            {
                // The IIS dictionary holds entries for several component types, so entries without
                // this type's suffix are skipped; the rest are reported with the suffix stripped,
                // for example "srv1_k" as "srv1".
                if (isIis && !IisSettingsKeyMatchesComponentType(keyValuePair.Key, componentType))
                {
                    continue;
                }
                var key = keyValuePair.Key;
                if (isIis)
                {
                    key = FromIisSettingsKey(key);
                }
                callback(key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Gets the component count internal.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingsScope">The settings scope.</param>
        /// <param name="settingsKey">The settings key.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="isIis">if set to <c>true</c> [is iis].</param>
        /// <returns></returns>
        private int GetComponentCountInternal<T>(string settingsScope, string settingsKey, string componentType, bool isIis = false)
        {
            // Counts the entries GetComponentsInternal would report for the same arguments: all of
            // them, or for IIS only those carrying this type's suffix.
            return settings.GetCollection<Dictionary<string, T>>(settingsScope, settingsKey).Where(x =>
            {
                if (isIis) return IisSettingsKeyMatchesComponentType(x.Key, componentType);
                return true;
            }).Count();
        }

        private static bool IisSettingsKeyMatchesComponentType(string key, string componentType)
        {
            // Example: with web app key k, "srv1_k" matches and "srv1_j" does not.
            return key.EndsWith("_" + componentType.ToWebAppKey().GetStringValue());
        }

        /// <summary>
        /// Gets the component.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <returns></returns>
        public T GetComponent<T>(string componentId, string componentType)
        {
            // T must be the element type stored at the chosen location, because the collection is
            // read as Dictionary<string, T>. A missing component yields null, and casting that
            // null to a value type T throws NullReferenceException.
            SettingsScope scope = componentType.ToSettingsScope();
            switch (scope)
            {
                case SettingsScope.WindowsLocalCredentialProvider:
                    return (T) GetComponentInternal<T>(scope.GetStringValue(),
                        "credential_provider_machines", componentId,
                        componentType);
                case SettingsScope.RDPCredentialProvider:
                    return (T)GetComponentInternal<T>(SettingsScope.IISFilter.GetStringValue(),
                        "credential_provider_machines", componentId,
                        componentType);
                case SettingsScope.IISFilter:
                    return (T) GetComponentInternal<T>(scope.GetStringValue(),
                        "iis_filter_environments", componentId,
                        componentType, true);
                 case SettingsScope.ADFSAdapter:
                    return (T) GetComponentInternal<T>(scope.GetStringValue(),
                        "adfs_adapter_machines", componentId,
                        componentType);
                case SettingsScope.RADIUS:
                    // RADIUS reads the server list; T must be RadiusServerSettingsSerializable or
                    // a type it converts to by reference, otherwise the cast throws.
                    return (T) GetRadiusComponentInternal(componentId);
                default:
                    // Other scopes, identity_provider_connector included, use the component type
                    // as the key; here the caller's T alone picks the element type, with no
                    // repository lookup.
                    return (T)GetComponentInternal<T>(scope.GetStringValue(),
                        componentType, componentId, componentType);
            }
        }

        /// <summary>
        /// Gets all components' values and settings that should be migrated.
        /// </summary>
        /// <param name="componentType"></param>
        /// <param name="enabled">Whether old/single offline component was enabled, null if not present</param>
        /// <param name="allowNon2FA">Whether the component allowed non-2FA users, null if not present</param>
        public void GetComponentSettingsToMigrate(string componentType, out bool? enabled, out bool? allowNon2FA)
        {
            // Both outputs start as null, meaning not found, and stay null for any type other than
            // iis_owa and iis_owa_ctrl_panel.
            enabled = allowNon2FA = null;

            Logger.Trace("Getting component settings to migrate: {0}", componentType);

            if (componentType == "iis_owa" || componentType == "iis_owa_ctrl_panel")
            {
                Logger.Trace("Is OWA/ECP, some migrations possible");

                Logger.Trace("Getting very old core setting for OWA");
                // The oldest source is a raw AllowNon2FaUsers value in the OWA scope.
                string raw = settings.GetRawString(
                    SettingsScope.OWA.GetStringValue(), "AllowNon2FaUsers");
                if (raw != null)
                {
                    Logger.Trace("Very old core setting for OWA found: {0}", raw);
                    try
                    {
                        // bool.Parse accepts true or false in any letter case; other text throws,
                        // is logged, and leaves allowNon2FA null.
                        allowNon2FA = bool.Parse(raw);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while retrieving AllowNon2FaUsers setting");
                    }

                    Logger.Trace("Deleting very old core setting for OWA");
                    // Removed whether or not it parsed, so a bad value is not read again on a
                    // later call.
                    settings.RemoveValue(SettingsScope.OWA.GetStringValue(), "AllowNon2FaUsers");
                }

                Logger.Trace("Getting old single OWA/ECP items (pre-2.8)");
                // The lock covers the read, removal and write of iis_filter_environments; the raw
                // OWA read above happens outside it.
                using (
                    ObjectsLocking.LockJsonSettingsProviderCompositeSetting(SettingsScope.IISFilter.GetStringValue(),
                        "iis_filter_environments"))
                {
                    Dictionary<string, ComponentRegistration.ComponentRegistration_IISFilter.IISFilterEnvironmentSettingsSerializable> allData =
                        settings.GetCollection<
                            Dictionary<string, ComponentRegistration.ComponentRegistration_IISFilter.IISFilterEnvironmentSettingsSerializable>>(
                            SettingsScope.IISFilter.GetStringValue(),
                            "iis_filter_environments");
                    // Old single entries sit under the bare web app key with no machine-id prefix,
                    // unlike keys built by ToIisSettingsKey.
                    string key = componentType.ToWebAppKey().GetStringValue();

                    Logger.Trace("Searching for key: {0}", key);
                    ComponentRegistration.ComponentRegistration_IISFilter.IISFilterEnvironmentSettingsSerializable component;
                    if (allData.TryGetValue(key, out component))
                    {
                        Logger.Trace("Key found with settings: {0}, {1}", component.Enabled, component.AllowNon2FAUsers);
                        enabled = component.Enabled;
                        // Values from the single entry overwrite what the raw setting gave.
                        // Example: raw "True" followed by an entry with AllowNon2FAUsers false
                        // ends with allowNon2FA false, and enabled taken from the entry.
                        allowNon2FA = component.AllowNon2FAUsers;

                        Logger.Trace("Deleting single settings item");
                        // The entry is removed from the list returned by
                        // WillBeModified_CollectionShallowCopy and the dictionary saved; with both
                        // sources deleted, later calls find nothing and return nulls.
                        allData = CacheUtils.WillBeModified_CollectionShallowCopy(allData);
                        allData.Remove(key);
                        settings.SetCollection(SettingsScope.IISFilter.GetStringValue(),
                            "iis_filter_environments", allData);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the components.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="callback">The callback.</param>
        public void GetComponents<T>(string componentType, Action<string, T> callback)
        {
            // Reports each component through callback rather than returning a collection, using
            // the same mapping as SetComponent.
            SettingsScope scope = componentType.ToSettingsScope();
            switch (scope)
            {
                case SettingsScope.WindowsLocalCredentialProvider:
                    GetComponentsInternal(scope.GetStringValue(),
                        "credential_provider_machines", componentType,
                        false, callback);
                    return;
                case SettingsScope.RDPCredentialProvider:
                    GetComponentsInternal(SettingsScope.IISFilter.GetStringValue(),
                        "credential_provider_machines", componentType,
                        false, callback);
                    return;
                case SettingsScope.IISFilter:
                    GetComponentsInternal(scope.GetStringValue(),
                        "iis_filter_environments", componentType, true,
                        callback);
                    return;
                 case SettingsScope.ADFSAdapter:
                    GetComponentsInternal(scope.GetStringValue(),
                        "adfs_adapter_machines", componentType,
                        false, callback);
                    return;
                case SettingsScope.RADIUS:
                    // The RADIUS callback is adapted by casting each server through object to T,
                    // which throws InvalidCastException at the first server when T is not
                    // compatible.
                    GetRadiusComponentsInternal(delegate(string id, RadiusServerSettingsSerializable component)
                    {
                        callback(id, (T)(object)component);
                    });
                    return;
                default:
                    // The fallback uses the component type as key and applies no IIS suffix
                    // filter.
                    GetComponentsInternal(scope.GetStringValue(),
                        componentType, componentType, false, callback);
                    return;
            }
        }

        /// <summary>
        /// Gets the component count.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="componentType">Type of the component.</param>
        /// <returns></returns>
        public int GetComponentCount<T>(string componentType)
        {
            // Counts at the same locations GetComponents reads, so for the same type the count
            // equals the number of callbacks GetComponents would make at that moment.
            SettingsScope scope = componentType.ToSettingsScope();
            switch (scope)
            {
                case SettingsScope.WindowsLocalCredentialProvider:
                    return GetComponentCountInternal<T>(scope.GetStringValue(),
                        "credential_provider_machines", componentType);
                case SettingsScope.RDPCredentialProvider:
                    return GetComponentCountInternal<T>(SettingsScope.IISFilter.GetStringValue(),
                        "credential_provider_machines", componentType);
                case SettingsScope.IISFilter:
                    return GetComponentCountInternal<T>(scope.GetStringValue(),
                        "iis_filter_environments", componentType, true);
                 case SettingsScope.ADFSAdapter:
                    return GetComponentCountInternal<T>(scope.GetStringValue(),
                        "adfs_adapter_machines", componentType);
                case SettingsScope.RADIUS:
                    return GetRadiusComponentCountInternal();
                default:
                    return GetComponentCountInternal<T>(scope.GetStringValue(), componentType, componentType);
            }
        }

        /// <summary>
        /// Removes the component.
        /// </summary>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <returns></returns>
        private bool RemoveComponentInternal<T>(string settingsScope, string settingsKey, string componentId, string componentType, bool isIis = false)
        {
            // Takes the same ObjectsLocking scope as SetComponentInternal for this scope and key.
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(settingsScope, settingsKey))
            {
                Dictionary<string, T> allData = settings.GetCollection<Dictionary<string, T>>(settingsScope, settingsKey);

                string key = componentId;
                if (isIis)
                {
                    key = ToIisSettingsKey(componentType, key);
                }

                // Only an existing key leads to a write; otherwise nothing changes and false is
                // returned.
                if (allData.ContainsKey(key))
                {
                    allData = CacheUtils.WillBeModified_CollectionShallowCopy(allData);
                    allData.Remove(key);
                    settings.SetCollection(settingsScope, settingsKey, allData);

                    // Removing an identity provider connector also drops its configuration list,
                    // which SetIdentityProviderConfiguration stores in the
                    // IdentityProviderConfigurations scope under the connector id.
                    if (componentType == "identity_provider_connector")
                    {
                        settings.RemoveValue(SettingsScope.IdentityProviderConfigurations.GetStringValue(), componentId);
                    }

                    return true;
                }

                Logger.Trace("The component ({0}:{1}) for the remove was not found.", componentType, componentId);
                return false;
            }
        }

        /// <summary>
        /// Removes the radius component internal.
        /// </summary>
        /// <param name="componentId">The component identifier.</param>
        /// <returns></returns>
        private bool RemoveRadiusComponentInternal(string componentId)
        {
            // The RADIUS client methods lock the same Servers key.
            using (
                ObjectsLocking.LockJsonSettingsProviderCompositeSetting(SettingsScope.RADIUS.GetStringValue(),
                    "Servers"))
            {
                List<RadiusServerSettingsSerializable> allData =
                    settings.GetCollection<List<RadiusServerSettingsSerializable>>(
                        SettingsScope.RADIUS.GetStringValue(),
                        "Servers");

                // string.Equals(string) is ordinal and case-sensitive; SingleOrDefault throws when
                // two servers share the key.
                RadiusServerSettingsSerializable item =
                    allData.SingleOrDefault(item1 => { return item1.SettingsKey.Equals(componentId); });

                if (item != null)
                {
                    allData = CacheUtils.WillBeModified_CollectionShallowCopy(allData);
                    // The server's nested Clients list is removed together with it.
                    allData.Remove(item);
                    settings.SetCollection(SettingsScope.RADIUS.GetStringValue(),
                        "Servers", allData);
                    return true;
                }

                Logger.Trace("The radius component ({0}) for the remove was not found.", componentId);
                return false;
            }
        }

        /// <summary>
        /// Removes the component.
        /// </summary>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <returns></returns>
        public bool RemoveComponent(string componentId, string componentType)
        {
            // Returns false rather than throwing when the component is absent.
            SettingsScope scope = componentType.ToSettingsScope();
            switch (scope)
            {
                case SettingsScope.WindowsLocalCredentialProvider:
                    return RemoveComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        scope.GetStringValue(),
                        "credential_provider_machines", componentId,
                        componentType);
                case SettingsScope.RDPCredentialProvider:
                    return RemoveComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        SettingsScope.IISFilter.GetStringValue(),
                        "credential_provider_machines", componentId,
                        componentType);
                case SettingsScope.IISFilter:
                    return RemoveComponentInternal<ComponentRegistration.ComponentRegistration_IISFilter.IISFilterEnvironmentSettingsSerializable>(
                        scope.GetStringValue(),
                        "iis_filter_environments", componentId,
                        componentType,
                        true);
                case SettingsScope.ADFSAdapter:
                    return RemoveComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.GenericMachineSettingsSerializable_WithSettings>(
                        scope.GetStringValue(),
                        "adfs_adapter_machines", componentId,
                        componentType);
                case SettingsScope.RADIUS:
                    return RemoveRadiusComponentInternal(componentId);
                default:
                    if (componentType == "identity_provider_connector")
                    {
                        return RemoveComponentInternal<IdentityProviderServerSettingsSerializable>(scope.GetStringValue(),
                            componentType, componentId, componentType);
                    }
                    else if (ComponentTypesRepository.Get().Single(t=>t.Key==componentType).HasComponentSettings)
                    {
                        // Single throws for a component type that is not registered exactly once,
                        // before any lock is taken.
                        return RemoveComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithSettings.
                            GenericMachineSettingsSerializable_WithSettings>(scope.GetStringValue(), componentType, componentId, componentType);
                    }
                    else
                    {
                        return RemoveComponentInternal<ComponentRegistration.ComponentRegistration_Generic_WithoutSettings.
                            GenericMachineSettingsSerializable_WithoutSettings>(scope.GetStringValue(), componentType, componentId, componentType);
                    }
            }
        }

        #region RADIUS CLIENT

        /// <summary>
        /// Gets the radius client.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="serverId">The server id (settings key of the parent server).</param>
        /// <returns></returns>
        public RadiusClientSettingsSerializable GetRadiusClient(string clientId, string serverId)
        {
            // RadiusSearch is called with clientMustExist true, so it throws for an unknown server
            // or client and the index used below is valid.
            var getRadiusDataForClientResult = RadiusSearch(
                settings.GetCollection<List<RadiusServerSettingsSerializable>>(SettingsScope.RADIUS.GetStringValue(),
                    "Servers"), clientId, serverId, true);

            // The client is returned from the list as read; no copy is made here.
            return getRadiusDataForClientResult.Server.Clients[getRadiusDataForClientResult.FoundClientIndex];
        }

        /// <summary>
        /// Sets the radius client.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="serverId">The server id (settings key of the parent server).</param>
        /// <param name="data">The data.</param>
        public void SetRadiusClient(string clientId, string serverId, RadiusClientSettingsSerializable data)
        {
            SettingsScope scope = SettingsScope.RADIUS;
            string settingsKey = "Servers";

            // Same lock as the RADIUS server writers, because the client lives inside a server
            // object of the Servers list.
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(scope.GetStringValue(), settingsKey))
            {
                // With clientMustExist false an unknown server still throws, while a missing
                // client gives index -1 and is added below.
                var getRadiusDataForClientResult =
                    RadiusSearch(
                        settings.GetCollection<List<RadiusServerSettingsSerializable>>(scope.GetStringValue(), settingsKey), clientId, serverId, false);

                // The server list and then the found server are passed through WillBeModified_*;
                // the server object returned takes the original's slot, and all client edits are
                // made on it.
                var servers = CacheUtils.WillBeModified_CollectionShallowCopy(getRadiusDataForClientResult.Servers);
                var server = CacheUtils.WillBeModified_DeepCopy(servers[getRadiusDataForClientResult.FoundServerIndex]);
                servers[getRadiusDataForClientResult.FoundServerIndex] = server;

                // The client at the found position is replaced by data as given; later lookups
                // find it by data's own Id.
                if (getRadiusDataForClientResult.FoundClientIndex != -1)
                {
                    // It's an update
                    server.Clients[getRadiusDataForClientResult.FoundClientIndex] = data;
                }
                else
                {
                    // It's a new one
                    if (server.Clients == null)
                    {
                        // A server without a Clients list gets a new one before the first add.
                        server.Clients = new List<RadiusClientSettingsSerializable>();
                    }
                    server.Clients.Add(data);
                }

                settings.SetCollection(scope.GetStringValue(), settingsKey, servers);
            }
        }

        /// <summary>
        /// Removes the radius client.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="serverId">The server id (settings key of the parent server).</param>
        public void RemoveRadiusClient(string clientId, string serverId)
        {
            SettingsScope scope = SettingsScope.RADIUS;
            string settingsKey = "Servers";

            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(scope.GetStringValue(), settingsKey))
            {
                // clientMustExist true guarantees a non-null Clients list and a valid index for
                // RemoveAt below.
                var getRadiusDataForClientResult =
                    RadiusSearch(
                        settings.GetCollection<List<RadiusServerSettingsSerializable>>(scope.GetStringValue(),
                            "Servers"), clientId, serverId, true);

                var servers = CacheUtils.WillBeModified_CollectionShallowCopy(getRadiusDataForClientResult.Servers);
                var server = CacheUtils.WillBeModified_DeepCopy(servers[getRadiusDataForClientResult.FoundServerIndex]);
                servers[getRadiusDataForClientResult.FoundServerIndex] = server;
                server.Clients.RemoveAt(getRadiusDataForClientResult.FoundClientIndex);
                settings.SetCollection(scope.GetStringValue(), settingsKey, servers);
            }
        }

        /// <summary>
        /// Carries the searched list and both positions back to the callers, which use the indexes
        /// to replace entries in their own copies.
        /// </summary>
        private class RadiusSearchResult
        {
            /// <summary>
            /// The list passed to RadiusSearch, kept so that callers index into the same list that
            /// was searched.
            /// </summary>
            internal List<RadiusServerSettingsSerializable> Servers { get; set; }

            /// <summary>
            /// Index of the server in Servers; -1 never reaches a caller because RadiusSearch
            /// throws for a missing server.
            /// </summary>
            internal int FoundServerIndex { get; set; }

            /// <summary>
            /// The server object at FoundServerIndex.
            /// </summary>
            internal RadiusServerSettingsSerializable Server { get; set; }

            /// <summary>
            /// Position of the client in Server.Clients, or -1 when the client is absent or Clients
            /// is null.
            /// </summary>
            internal int FoundClientIndex { get; set; }
        }

        /// <summary>
        /// Gets the list of radius client belonging to server.
        /// </summary>
        /// <param name="serverId">The server id (settings key of the server).</param>
        /// <returns></returns>
        public IReadOnlyList<RadiusClientSettingsSerializable> GetRadiusClientList(string serverId)
        {
            // Ordinal match on SettingsKey; SingleOrDefault throws when two servers share it.
            var getRadiusDataForClientResult =
                settings.GetCollection<List<RadiusServerSettingsSerializable>>(SettingsScope.RADIUS.GetStringValue(),
                    "Servers").SingleOrDefault(
                        item => { return item.SettingsKey.Equals(serverId); });
            if (getRadiusDataForClientResult != null)
            {
                if (getRadiusDataForClientResult.Clients != null)
                {
                    // The stored list is returned as read; a server without a Clients list yields
                    // a new empty list instead of null.
                    return getRadiusDataForClientResult.Clients;
                }
                else
                {
                    return new List<RadiusClientSettingsSerializable>();
                }
            }
            // An unknown server throws instead of yielding an empty list.
            throw WelvaliaItemNotFoundException.Create("RADIUS server", serverId);
        }

        /// <summary>
        /// Gets the radius client search.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="clientId">The client id.</param>
        /// <param name="serverId">The server id.</param>
        /// <param name="clientMustExist">if set to <c>true</c> [client must exist].</param>
        /// <returns></returns>
        /// <exception cref="WelvaliaItemNotFoundException"></exception>
        private RadiusSearchResult RadiusSearch(List<RadiusServerSettingsSerializable> list, string clientId, 
            string serverId, bool clientMustExist)
        {
            var getRadiusDataForClientResult = new RadiusSearchResult();
            // Starts at -1 so that a server without a Clients list reports no client.
            getRadiusDataForClientResult.FoundClientIndex = -1;

            getRadiusDataForClientResult.Servers = list;

            // Servers are matched by ordinal SettingsKey equality; a server with a null
            // SettingsKey makes Equals throw.
            getRadiusDataForClientResult.FoundServerIndex =
                    getRadiusDataForClientResult.Servers.FindIndex(
                        item => { return item.SettingsKey.Equals(serverId); });


            if (getRadiusDataForClientResult.FoundServerIndex != -1)
            {
                getRadiusDataForClientResult.Server =
                    getRadiusDataForClientResult.Servers[getRadiusDataForClientResult.FoundServerIndex];
            }

            if (getRadiusDataForClientResult.Server != null)
            {

                if (getRadiusDataForClientResult.Server.Clients != null)
                {
                    // Clients are matched on Id with ==, ordinal and case-sensitive; the first
                    // match wins.
                    getRadiusDataForClientResult.FoundClientIndex =
                        getRadiusDataForClientResult.Server.Clients.FindIndex(s => { return s.Id == clientId; });
                }

                // & on two bools evaluates both operands and gives the same result as &&; a
                // missing client throws only when the caller requires it.
                if ((getRadiusDataForClientResult.FoundClientIndex == -1) & clientMustExist)
                {
                    throw WelvaliaItemNotFoundException.Create("RADIUS client", clientId);
                }

                return getRadiusDataForClientResult;
            }

            // Reached only when no server has the key.
            throw WelvaliaItemNotFoundException.Create("RADIUS server", serverId);
        }

        #endregion RADIUS CLIENT

        #region Identity Provider configuration

        /// <summary>
        /// Gets the identity provider configuration for given name and server id
        /// </summary>
        /// <param name="configurationId"></param>
        /// <param name="serverId">The server id (settings key of the server).</param>
        /// <returns></returns>
        public IdentityProviderConfigurationSerializable GetIdentityProviderConfiguration(string configurationId, string serverId)
        {
            // The connector must be registered in the Components scope under key
            // identity_provider_connector with serverId as its id; otherwise
            // WelvaliaItemNotFoundException is thrown before any configuration is read.
            var identityProviderServer = GetComponentInternal<IdentityProviderServerSettingsSerializable>(SettingsScope.Components.GetStringValue(),
                "identity_provider_connector", serverId, "identity_provider_connector");
            if (identityProviderServer == null)
            {
                throw WelvaliaItemNotFoundException.Create("Identity Provider Connector", serverId);
            }

            // caching inner - does not load all - always only this
            var all = settings.GetCollection<List<IdentityProviderConfigurationSerializable>>(SettingsScope.IdentityProviderConfigurations.GetStringValue(), serverId);

            // Linear scan by Id; the first match is returned as stored.
            foreach (var configuration in all)
            {
                if (configuration.Id == configurationId)
                {
                    return configuration;
                }
            }

            throw WelvaliaItemNotFoundException.Create("Identity Provider configuration", configurationId);
        }

        /// <summary>
        /// Sets the identity provider configuration.
        /// </summary>
        /// <param name="configurationId"></param>
        /// <param name="serverId">The server id (settings key of the server).</param>
        /// <param name="data">The data.</param>
        public void SetIdentityProviderConfiguration(string configurationId, string serverId, IdentityProviderConfigurationSerializable data)
        {
            // The connector check runs before the lock, so it is not part of the locked
            // read-modify-write.
            var identityProviderServer = GetComponentInternal<IdentityProviderServerSettingsSerializable>(SettingsScope.Components.GetStringValue(),
                "identity_provider_connector", serverId, "identity_provider_connector");
            if (identityProviderServer == null)
            {
                throw WelvaliaItemNotFoundException.Create("Identity Provider Connector", serverId);
            }

            SettingsScope scope = SettingsScope.IdentityProviderConfigurations;
            string settingsKey = serverId;

            // Each connector's configurations are locked separately, under its own serverId key.
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(scope.GetStringValue(), settingsKey))
            {
                // caching inner - does not load all - always only this
                var all = settings.GetCollection<List<IdentityProviderConfigurationSerializable>>(scope.GetStringValue(), serverId);
                all = CacheUtils.WillBeModified_CollectionShallowCopy(all);

                // Upsert by Id: an existing configuration is replaced whole by data, otherwise
                // data is appended.
                int index = all.FindIndex(x => x.Id == configurationId);
                if (index != -1)
                {
                    all[index] = data;
                }
                else
                {
                    all.Add(data);
                }

                settings.SetCollection(scope.GetStringValue(), serverId, all);
            }
        }

        /// <summary>
        /// Removes the Identity Provider configuration.
        /// </summary>
        /// <param name="configurationId"></param>
        /// <param name="serverId">The server id (settings key of the parent server).</param>
        public void RemoveIdentityProviderConfiguration(string configurationId, string serverId)
        {
            var identityProviderServer = GetComponentInternal<IdentityProviderServerSettingsSerializable>(SettingsScope.Components.GetStringValue(),
                "identity_provider_connector", serverId, "identity_provider_connector");
            if (identityProviderServer == null)
            {
                throw WelvaliaItemNotFoundException.Create("Identity Provider Connector", serverId);
            }

            SettingsScope scope = SettingsScope.IdentityProviderConfigurations;
            string settingsKey = serverId;

            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(scope.GetStringValue(), settingsKey))
            {
                // caching inner - does not load all - always only this
                var all = settings.GetCollection<List<IdentityProviderConfigurationSerializable>>(SettingsScope.IdentityProviderConfigurations.GetStringValue(), serverId);

                // Removal targets the first configuration with that Id; the return right after the
                // write ends the loop, so the foreach does not continue once all has been
                // reassigned.
                foreach (var configuration in all)
                {
                    if (configuration.Id == configurationId)
                    {
                        all = CacheUtils.WillBeModified_CollectionShallowCopy(all);
                        all.Remove(configuration);
                        settings.SetCollection(scope.GetStringValue(), serverId, all);
                        return;
                    }
                }

                // Reached when no configuration has the Id; nothing is written.
                throw WelvaliaItemNotFoundException.Create("Identity Provider configuration", configurationId);
            }
        }

        /// <summary>
        /// Gets the all configurations assigned to Identity Provider
        /// </summary>
        /// <param name="serverId">The server id (settings key of the server).</param>
        /// <returns></returns>
        public IReadOnlyList<IdentityProviderConfigurationSerializable> GetIdentityProviderConfigurationList(string serverId)
        {
            var identityProviderServer = GetComponentInternal<IdentityProviderServerSettingsSerializable>(SettingsScope.Components.GetStringValue(),
                "identity_provider_connector", serverId, "identity_provider_connector");
            if (identityProviderServer == null)
            {
                throw WelvaliaItemNotFoundException.Create("Identity Provider Connector", serverId);
            }

            // caching inner - does not load all - always only this
            var all = settings.GetCollection<List<IdentityProviderConfigurationSerializable>>(SettingsScope.IdentityProviderConfigurations.GetStringValue(), serverId);

            // Returns this connector's stored list as read.
            return all;
        }

        #endregion Identity Provider configuration

        /// <summary>
        /// Gets the invitation.
        /// </summary>
        /// <param name="name">The invitation name.</param>
        /// <returns></returns>
        public InvitationSerializable GetInvitation(string name)
        {
            // Invitations of all groups form one list under the AuthApi scope and key invitations.
            var all = settings.GetCollection<List<InvitationSerializable>>(SettingsScope.AuthApi.GetStringValue(),
                "invitations");
            // Names are matched case-sensitively; SingleOrDefault throws InvalidOperationException
            // if two invitations share a name.
            var res = all.SingleOrDefault(invitation => { return invitation.Name == name; });
            if (res != null)
            {
                return res;
            }

            throw WelvaliaItemNotFoundException.Create("Invitation", name);
        }

        /// <summary>
        /// Gets the invitation by code.
        /// </summary>
        /// <param name="code">The invitation code.</param>
        /// <returns></returns>
        public IReadOnlyList<InvitationSerializable> GetInvitationsByCode(string code)
        {
            var allInvitations = settings.GetCollection<List<InvitationSerializable>>(SettingsScope.AuthApi.GetStringValue(),
                "invitations");
            // Several invitations can share a code; an empty list is returned when none match.
            return allInvitations.Where(invitation => { return invitation.Code == code; }).ToList();
        }

        /// <summary>
        /// Adds or sets one invitation.
        /// </summary>
        /// <param name="data">The invitation group.</param>
        public void SetInvitation(InvitationSerializable data)
        {
            SettingsScope scope = SettingsScope.AuthApi;
            string settingsKey = "invitations";

            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(scope.GetStringValue(), settingsKey))
            {
                var all = settings.GetCollection<List<InvitationSerializable>>(scope.GetStringValue(), settingsKey);
                // Upsert by Name inside the invitations lock: an existing invitation is replaced
                // whole, otherwise appended, and the whole list is saved.
                int index = all.FindIndex(invitation => { return invitation.Name == data.Name; });
                if (index != -1)
                {
                    all[index] = data;
                }
                else
                {
                    all.Add(data);
                }

                settings.SetCollection(scope.GetStringValue(), settingsKey, all);
            }
        }

        /// <summary>
        /// Gets all invitations.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<InvitationSerializable> GetInvitations()
        {
            // Returns the stored list without filtering.
            return settings.GetCollection<List<InvitationSerializable>>(SettingsScope.AuthApi.GetStringValue(),
                "invitations");
        }

        /// <summary>
        /// Gets the component type settings.
        /// </summary>
        /// <param name="componentType">Type of the component.</param>
        /// <returns></returns>
        public ComponentTypeSettingsSerializable GetComponentTypeSettings(string componentType)
        {
            // windows_login keeps its local login settings in older raw keys, which are merged in
            // below.
            bool isLocalLogin = componentType == "windows_login";
            // Thanks to &&, ComponentTypesRepository is queried only for classic types; Single
            // throws when the type is not registered exactly once.
            bool isClassicComponentType = componentType.IsClassicComponentType()
                                          && ComponentTypesRepository.Get().Single(x => x.Key == componentType).SupportsWhitelist;

            string json =
                settings.GetRawString(SettingsScope.ComponentTypesOptions.GetStringValue(), componentType);

            if (json == null)
            {
                // Types that take values from old places get an empty JSON object, so they still
                // return settings built from those places; other types without stored JSON return
                // null.
                if (isLocalLogin || isClassicComponentType)
                {
                    json = "{}";
                }
                else
                {
                    return null;
                }
            }

            var res = JsonConvert.DeserializeObject<ComponentTypeSettingsSerializable>(json);
            if (isLocalLogin)
            {
                // Any LocalLoginSettings in the JSON are replaced by values read from the
                // WindowsLocalCredentialProvider scope.
                res.LocalLoginSettings = GetLocalLoginSettingsFromOldPlace();
            }
            if (isClassicComponentType)
            {
                // WhitelistEnabled comes from the whitelist bitmask, not from the JSON.
                res.WhitelistEnabled = GetWhitelistEnabledFromOldInt(componentType);
            }
            return res;
        }

        /// <summary>
        /// Sets the component type settings.
        /// </summary>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="data">The data.</param>
        public void SetComponentTypeSettings(string componentType, ComponentTypeSettingsSerializable data)
        {
            // DeepClone from Force.DeepCloner lets the fields moved to old places be cleared on
            // the clone without changing the caller's object.
            var clone = data.DeepClone();
            if (componentType == "windows_login")
            {
                // Local login values are written to their raw keys first and left out of the JSON;
                // data.LocalLoginSettings must not be null for windows_login.
                SetLocalLoginSettingsToOldPlace(data.LocalLoginSettings);
                clone.LocalLoginSettings = null;
            }
            if (componentType.IsClassicComponentType() && ComponentTypesRepository.Get().Single(x => x.Key == componentType).SupportsWhitelist)
            {
                // The cast from nullable bool throws InvalidOperationException when
                // WhitelistEnabled is null, before the JSON is written.
                SetWhitelistEnabledToOldInt(componentType, (bool)clone.WhitelistEnabled);
                clone.WhitelistEnabled = null;
            }

            // For these types the blob omits the moved fields, which is why
            // GetComponentTypeSettings overlays them again on read.
            settings.SetRawString(SettingsScope.ComponentTypesOptions.GetStringValue(), componentType, JsonConvert.SerializeObject(clone));
        }

        /// <summary>
        /// Gets the local login settings from old hardcoded places.
        /// </summary>
        /// <returns></returns>
        private LocalLoginSettingsSerializable GetLocalLoginSettingsFromOldPlace()
        {
            var oldPlace = SettingsScope.WindowsLocalCredentialProvider.GetStringValue();
            var ret = new LocalLoginSettingsSerializable();

            var value = settings.GetRawString(oldPlace, "safe_mode_enabled");
            bool parsed;
            // bool.TryParse fails on null or unknown text, so missing or bad values read as false.
            ret.SafeModeEnabled = bool.TryParse(value, out parsed) ? parsed : false;

            value = settings.GetRawString(oldPlace, "screen_lock_enabled");
            ret.ScreenLockEnabled = bool.TryParse(value, out parsed) ? parsed : false;

            value = settings.GetRawString(oldPlace, "uac_enabled");
            ret.UACEnabled = bool.TryParse(value, out parsed) ? parsed : false;

            value = settings.GetRawString(oldPlace, "offline_mode");
            // A missing or empty offline_mode means OfflineOTPMode.Cache; other text goes through
            // GetEnumFromStringValue.
            if (string.IsNullOrEmpty(value))
            {
                ret.OfflineMode = OfflineOTPMode.Cache;
            }
            else
            {
                ret.OfflineMode = value.GetEnumFromStringValue<OfflineOTPMode>();
            }

            value = settings.GetRawString(oldPlace, "offline_sms_disabled");
            // The raw key offline_sms_disabled feeds AllowWithNotPossibleCredentials, and
            // SetLocalLoginSettingsToOldPlace writes the same pair back.
            ret.AllowWithNotPossibleCredentials = bool.TryParse(value, out parsed) ? parsed : false;

            value = settings.GetRawString(oldPlace, "offline_otps_count");
            int otpsCount;
            // Defaults to 20 when missing or not an integer. Example: "35" gives 35, "abc" gives
            // 20.
            ret.OfflineOtpsCountSetting = int.TryParse(value, out otpsCount) ? otpsCount : 20;

            return ret;
        }

        /// <summary>
        /// Sets the local login settings to old places.
        /// </summary>
        /// <param name="settings">The settings.</param>
        private void SetLocalLoginSettingsToOldPlace(LocalLoginSettingsSerializable settings)
        {
            // The parameter settings shadows the field, so the store is reached through
            // this.settings.
            var oldPlace = SettingsScope.WindowsLocalCredentialProvider.GetStringValue();
            // Booleans are written as "True" or "False", which bool.TryParse reads back in
            // GetLocalLoginSettingsFromOldPlace.
            this.settings.SetRawString(oldPlace, "safe_mode_enabled", settings.SafeModeEnabled.ToString(CultureInfo.InvariantCulture));
            this.settings.SetRawString(oldPlace, "screen_lock_enabled", settings.ScreenLockEnabled.ToString(CultureInfo.InvariantCulture));
            this.settings.SetRawString(oldPlace, "uac_enabled", settings.UACEnabled.ToString(CultureInfo.InvariantCulture));
            // Stored as the enum's string value, the form GetEnumFromStringValue parses on read.
            this.settings.SetRawString(oldPlace, "offline_mode", settings.OfflineMode.GetStringValue());
            this.settings.SetRawString(oldPlace, "offline_sms_disabled", settings.AllowWithNotPossibleCredentials.ToString(CultureInfo.InvariantCulture));
            // The count is written with ToString() and read back with int.TryParse.
            this.settings.SetRawString(oldPlace, "offline_otps_count", settings.OfflineOtpsCountSetting.ToString());
        }

        /// <summary>
        /// Whatever whitelist Checkbox was checked/enabled.
        /// This is the replacement for the "NoSMS" whitelist check.
        /// </summary>
        /// <param name="componentType"></param>
        /// <returns></returns>
        private bool GetWhitelistEnabledFromOldInt(string componentType)
        {
            uint whitelist = GetWhiteListInternal();

            // Each whitelist-capable component type maps to a bit flag through
            // ToWhitelistComponent, and enabled means that bit is set. Example: whitelist 5
            // (binary 101) with flag 4 gives true, with flag 2 gives false.
            uint flag = (uint)componentType.ToWhitelistComponent();
            return ((whitelist & flag) != 0);
        }

        /// <summary>
        /// Sets whatever the whitelist Checkbox was checked/enabled, for the given component type.
        /// This is the replacement for the "NoSMS" whitelist check.
        /// </summary>
        /// <param name="componentType"></param>
        /// <param name="whitelistEnabled"></param>
        private void SetWhitelistEnabledToOldInt(string componentType, bool whitelistEnabled)
        {
            // The bitmask is shared by all component types, so its read, bit change and write
            // happen inside one ObjectsLocking scope for Core/whitelist_component_list.
            using (ObjectsLocking.LockJsonSettingsProviderCompositeSetting(SettingsScope.Core.GetStringValue(),
                       "whitelist_component_list"))
            {
                uint whitelist = GetWhiteListInternal();
                
                uint flag = (uint) componentType.ToWhitelistComponent();
                if (whitelistEnabled)
                {
                    // Sets only this type's bit and keeps the others. Example: 1 | 4 = 5.
                    whitelist |= flag;
                }
                else
                {
                    // Clears only this type's bit. Example: 5 & ~4 = 1.
                    whitelist &= ~flag;
                }

                // Saved as an unsigned decimal string in the Core scope, the form
                // GetWhiteListInternal parses.
                string s = whitelist.ToString(CultureInfo.InvariantCulture);
                settings.SetRawString(SettingsScope.Core.GetStringValue(), "whitelist_component_list", s);
            }
        }

        /// <summary>
        /// Reads the bitmask, treating missing, empty or unparseable values as 0 and logging a
        /// warning for unparseable ones. Example: "-1" fails uint parsing and gives 0.
        /// </summary>
        private uint GetWhiteListInternal()
        {
            uint whitelist = 0;
            string s = settings.GetRawString(SettingsScope.Core.GetStringValue(), "whitelist_component_list");
            if (!String.IsNullOrEmpty(s))
            {
                if (!uint.TryParse(s, out whitelist))
                {
                    whitelist = 0;
                    Logger.Warn("Error while parsing setting: whitelistComponents, value: {0}", s);
                }
            }
            return whitelist;
        }

        /// <summary>
        /// Builds "{id}_{webAppKey}"; FromIisSettingsKey reverses it and
        /// IisSettingsKeyMatchesComponentType tests the same suffix.
        /// </summary>
        private string ToIisSettingsKey(string componentType, string settingsKey)
        {
            var webAppKey = componentType.ToWebAppKey().GetStringValue();
            return string.Format("{0}_{1}", settingsKey, webAppKey);
        }

        /// <summary>
        /// Cuts at the last underscore, so ids may themselves contain underscores: "srv_a_k" gives
        /// "srv_a". A key with no underscore, or whose last underscore is at position 0, throws,
        /// since no non-empty id would remain.
        /// </summary>
        private string FromIisSettingsKey(string settingsKey)
        {
            string str = settingsKey;
            int indexOfLastUnderscore = str.LastIndexOf('_');
            if (indexOfLastUnderscore <= 0)
            {
                throw new Exception("Invalid settings key");
            }
            return str.Substring(0, indexOfLastUnderscore);
        }
    }
}
