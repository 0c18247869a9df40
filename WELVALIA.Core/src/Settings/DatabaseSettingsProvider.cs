using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Storage;
using Newtonsoft.Json;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Core.SettingsAccess;

namespace WELVALIA.Core.Settings
{
    /// <summary>
    /// Implements ISettingsProvider over database storage. It keeps no settings in memory: every
    /// call goes back to storage through a fresh context obtained from _storageWrapper, so the
    /// provider holds no state between calls beyond the wrapper itself.
    /// </summary>
    public class DatabaseSettingsProvider : ISettingsProvider
    {
        /// <summary>
        /// Shared class logger: Debug for construction, Trace for the upgrade and migration steps
        /// and for a component removal that finds nothing.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Source of every database context used here; set once in the constructor and never
        /// replaced. Each method asks it for a context naming the entity sets it needs and whether
        /// it will write.
        /// </summary>
        private WELVALIA.Core.Storage.IStorageWrapper _storageWrapper;

        /*
         * Constructor
         */
        public DatabaseSettingsProvider(WELVALIA.Core.Storage.IStorageWrapper storageWrapper)
        {
            // Logged each time an instance is built, which is also each time the upgrade flag
            // below is read from core settings.
            Logger.Debug("DatabaseSettingsProvider instantiated");
            // Must be assigned before the normalization call, because that call and the
            // GetCoreSetting and SetCoreSetting it relies on all open their contexts through this
            // field.
            _storageWrapper = storageWrapper;

            // Normalizing API usernames
            NormalizeWebAdminApiUsernames();
        }

        /*
         * Normalize API's username
         */
        private void NormalizeWebAdminApiUsernames()
        {
            // Normalizing API usernames - this needs to be performed only once, every key contains this upgrade flag to avoid database locking when more instances open
            if (GetCoreSetting("alrilixUpgradeFlags", "upgradeFlagWebAdminApi") == "1")
            {
                // The flag is already "1", so an earlier instance finished the rewrite and
                // ApiConsumers is not touched. Any other value, including null for a missing row,
                // falls through to the rewrite.
                return;
            }
            else
            {
                Logger.Trace("Fixing web admin API");
                // One write context covers the whole scan, so every modified row is saved together
                // by the single SaveChanges below.
                using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Write))
                {
                    // Legacy API consumer
                    var legacyList = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.WebAdminCredentials);
                    // Set when at least one row changed. If it stays false, no SaveChanges is
                    // issued, but the upgrade flag is still written afterwards.
                    var nowSaveChanges = false;

                    // Enumerating objects in set
                    foreach (var apiConsumer in legacyList)
                    {
                        // Deserializing current values
                        var apiConsumerRow = JsonConvert.DeserializeObject<ApiSettingsAccess.ApiConsumerSettingsSerializable>(apiConsumer.Details);
                        // Uppercasing username, disabling legacy API if enabled
                        var apiUsernameUpper = apiConsumer.ApiUsername.ToUpperInvariant();
                        // A row is rewritten when its ApiUsername column is not uppercase, when
                        // the username inside its Details JSON differs from that uppercase form,
                        // or when EnabledForAuthApi inside Details is true. Example: column
                        // "admin", JSON "admin" and EnabledForAuthApi true become "ADMIN", "ADMIN"
                        // and false. A row already holding "ADMIN" in both places with the flag
                        // false is skipped.
                        if (
                            apiConsumer.ApiUsername != apiUsernameUpper ||
                            apiConsumerRow.ApiUsername != apiUsernameUpper ||
                            apiConsumerRow.EnabledForAuthApi
                            )
                        {
                            Logger.Trace("Fixing web admin API for: " + apiConsumer.ApiUsername);
                            // The JSON copy and the column both receive the same uppercase string,
                            // so the column used by username lookups agrees with the object
                            // callers get back from Details.
                            apiConsumerRow.ApiUsername = apiUsernameUpper;
                            apiConsumerRow.EnabledForAuthApi = false;
                            apiConsumer.ApiUsername = apiUsernameUpper;
                            // Serializing back
                            apiConsumer.Details = JsonConvert.SerializeObject(apiConsumerRow);
                            nowSaveChanges = true;
                        }
                    }

                    if(nowSaveChanges)
                    {
                        // Saved while the context is still open. The flag is written afterwards
                        // through a separate context, so if this save throws, the exception leaves
                        // the constructor, the flag stays unset and the next instance repeats the
                        // rewrite.
                        setSetting.SaveChanges();
                    }
                }
                // Upgrade OK
                SetCoreSetting("alrilixUpgradeFlags", "upgradeFlagWebAdminApi", "1");
            }
        }

        /// <summary>
        ///     Get ALRILIX < 2.7 setting
        /// </summary>
        /// <param name="scope"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetOld(string scope, string key)
        {
            // Both legacy accessors end in this call, which throws every time. Callers always get
            // an exception, and the return statement below is never reached.
            ThrowOldGetSetException();
            return null;
        }

        /// <summary>
        ///     Set ALRILIX < 2.7 setting
        /// </summary>
        /// <param name="scope"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public void SetOld(string scope, string key, string value)
        {
            // Same unconditional exception as GetOld; nothing is written to storage.
            ThrowOldGetSetException();
        }

        /// <summary>
        ///     Throw the correct exception
        /// </summary>
        /// <returns></returns>
        private void ThrowOldGetSetException()
        {
            // A plain System.Exception rather than one of the Welvalia exception types, so a
            // handler that catches only the item-not-found or item-exists exceptions will not
            // catch it.
            throw new Exception("Only components older than 2.7 will access this (throught SettingsService) and these components cannot communicate with core in database integration mode.");
        }

        /*
         * CORE SETTINGS
         */
        public string GetCoreSetting(string scope, string key)
        {
            // The scope and key pass through CoreSettingsCheck before the read context is opened.
            CoreSettingsCheck.CheckCoreSetting(scope, key);
            // Prepare DB context for read
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.CoreSettings, StorageAccessType.Read))
            {
                // Find setting in DB
                var apiConsumerDb = setSetting.CoreSettings.Where(s => s.Key.Equals(key) && s.Scope.Equals(scope)).FirstOrDefault();
                
                // Returns the stored value, or null when no row matches. A caller cannot tell a
                // missing row from a row whose Value is null. If several rows matched,
                // FirstOrDefault would pick one of them with no defined order.
                return (apiConsumerDb != null) ? apiConsumerDb.Value : null;
            }
        }

        /// <summary>
        /// Upserts one core setting keyed by (scope, key): the value is updated in place when the
        /// pair exists, otherwise a row is added. NormalizeWebAdminApiUsernames uses it to write
        /// its upgrade flag.
        /// </summary>
        public void SetCoreSetting(string scope, string key, string value)
        {
            // Same check as the getter, applied before the write context is opened.
            CoreSettingsCheck.CheckCoreSetting(scope, key);
            // Prepare DB context for write
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.CoreSettings, StorageAccessType.Write))
            {
                // Find setting in DB
                var dbSetting = setSetting.CoreSettings.Where(s => s.Scope.Equals(scope) && s.Key.Equals(key)).FirstOrDefault();
                // Adding only when no row matches keeps (scope, key) unique, which the dictionary
                // builders below depend on.
                if (dbSetting == null)
                {
                    setSetting.CoreSettings.Add(new DbCoreSettingsEntry { Scope = scope, Key = key, Value = value });
                }
                else
                {
                    dbSetting.Value = value;
                }
                // A single SaveChanges covers both the insert and the update branch.
                setSetting.SaveChanges();
            }

        }
        
        /// <summary>
        /// Builds a new dictionary of key to value for one scope. An unknown scope yields an empty
        /// dictionary, not null, and later database changes do not show up in the returned copy.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetAllCoreSettings(string scope)
        {
            // Output IDictionary
            var result = new Dictionary<string, string>();

            // Load all rows from CoreSettings based on the scope
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.CoreSettings, StorageAccessType.Read))
            {
                // Rows are enumerated while the context is open, and the dictionary is filled
                // completely before the using block disposes the context.
                foreach (var item in setSetting.CoreSettings.Where(s => s.Scope.Equals(scope)))
                {
                    // Dictionary.Add throws ArgumentException when two rows of the scope share a
                    // key, so this relies on (scope, key) uniqueness, which SetCoreSetting keeps
                    // by updating instead of adding.
                    result.Add(item.Key, item.Value);
                }
            }
            // Output result
            return result;
        }

        /*
         * Get all CoreSettings as dictionary of scope-dictionary(setting-value) where the value represent data in JSON format
         */
        public IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> GetAllCoreSettings()
        {
            // Load all rows from CoreSettings
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.CoreSettings, StorageAccessType.Read))
            {
                // GroupBy and both ToDictionary calls run to completion inside the using block, so
                // the nested dictionaries hold plain strings once the context is disposed.
                // Example: rows (A,x,1), (A,y,2) and (B,x,3) give {A: {x:1, y:2}, B: {x:3}}. A key
                // repeated within one scope makes the inner ToDictionary throw.
                return setSetting.CoreSettings.GroupBy(g => g.Scope).ToDictionary(x => x.Key, y => y.ToDictionary(z => z.Key, b => b.Value) as IReadOnlyDictionary<string, string>);
            }
        }

        /*
         * Remove all scope*
         */
        public void RemoveScope(string scope)
        {
            // Load all rows from CoreSettings based on the scope
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.CoreSettings, StorageAccessType.Write))
            {
                // Deletes every row of the scope in one RemoveRange and one save. An unknown scope
                // removes nothing. Unlike Get and SetCoreSetting, the scope is not passed through
                // CoreSettingsCheck here.
                setSetting.CoreSettings.RemoveRange(setSetting.CoreSettings.Where(s => s.Scope.Equals(scope)));
                setSetting.SaveChanges();
            }
        }
        
        /*
         * API CONSUMERS
         */
        
        /*
         * Get all API consumers
         */
        public IReadOnlyList<ApiSettingsAccess.ApiConsumerSettingsSerializable> GetAllApiConsumers()
        {
            // The empty list is replaced by the query result. ToList runs inside the using block,
            // so the deserialization in the return statement happens after the context is closed.
            List<ApiConsumerEntry> dbResult = new List<ApiConsumerEntry>();

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Read))
            {
                // Every credential type is returned, including web admin rows, in whatever order
                // the store yields them.
                dbResult = setSetting.ApiConsumers.ToList();
            }

            // Cast object
            return dbResult.Select(o => JsonConvert.DeserializeObject<ApiSettingsAccess.ApiConsumerSettingsSerializable>(o.Details)).ToList();
        }

        /*
         * Get all customer API consumers
         */
        public IReadOnlyList<ApiSettingsAccess.ApiConsumerSettingsSerializable> GetAllCustomerCredentials()
        {
            // Same load-then-deserialize pattern as GetAllApiConsumers, limited to
            // CustomerCredentials rows. An empty table gives an empty list rather than null.
            List<ApiConsumerEntry> dbResult = new List<ApiConsumerEntry>();

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Read))
            {
                dbResult = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.CustomerCredentials).ToList();
            }

            // Cast object
            return dbResult.Select(o => JsonConvert.DeserializeObject<ApiSettingsAccess.ApiConsumerSettingsSerializable>(o.Details)).ToList();
        }

        /*
         * Get all component API consumers
         */
        public IReadOnlyList<ApiSettingsAccess.ApiConsumerSettingsSerializable> GetAllComponentCredentials()
        {
            // Only ComponentCredentials rows; customer and web admin rows are excluded by the Type
            // filter before ToList runs.
            List<ApiConsumerEntry> dbResult = new List<ApiConsumerEntry>();

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Read))
            {
                dbResult = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.ComponentCredentials).ToList();
            }

            // Cast object
            return dbResult.Select(o => JsonConvert.DeserializeObject<ApiSettingsAccess.ApiConsumerSettingsSerializable>(o.Details)).ToList();
        }
        
        /*
         * Get specific API consumer - customer
         */
        public ApiSettingsAccess.ApiConsumerSettingsSerializable GetCustomerCredentials(string apiUserName)
        {
            // Existing API consumer settings
            ApiConsumerEntry apiConsumerDb = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Read))
            {
                // Matches on both Type and ApiUsername, so a component or web admin entry that
                // happens to share the username is never returned here.
                apiConsumerDb = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.CustomerCredentials && o.ApiUsername.Equals(apiUserName)).FirstOrDefault();
            }

            // Output object
            if (apiConsumerDb != null)
            {
                // The returned object is rebuilt entirely from Details; the ApiUsername column
                // served only for the lookup.
                return JsonConvert.DeserializeObject<ApiSettingsAccess.ApiConsumerSettingsSerializable>(apiConsumerDb.Details);
            }
            else
            {
                // A missing customer raises WelvaliaItemNotFoundException here, whereas
                // GetCustomerAndComponentCredentialsByUsername returns null for the same case.
                throw WELVALIA.Services.Interfaces.Exceptions.WelvaliaItemNotFoundException.Create("ApiConsumer - CustomerCredentials", apiUserName);
            }
        }

        /*
         * Get specific API consumer - webadmin
         */
        public ApiSettingsAccess.ApiConsumerSettingsSerializable GetWebAdminCredentials(string apiUserName)
        {
            // Existing API consumer settings
            ApiConsumerEntry apiConsumerDb = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Read))
            {
                // Rows present when the constructor's normalization ran hold uppercase usernames.
                // Whether a differently cased argument still matches depends on how the store
                // compares strings.
                apiConsumerDb = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.WebAdminCredentials && o.ApiUsername.Equals(apiUserName)).FirstOrDefault();
            }

            // Output object
            if (apiConsumerDb != null)
            {
                return JsonConvert.DeserializeObject<ApiSettingsAccess.ApiConsumerSettingsSerializable>(apiConsumerDb.Details);
            }
            else
            {
                // A missing row raises WelvaliaItemNotFoundException labelled with the credential
                // type and the username that was passed in.
                throw WELVALIA.Services.Interfaces.Exceptions.WelvaliaItemNotFoundException.Create("ApiConsumer - WebAdminCredentials", apiUserName);
            }

        }

        /*
         * Get specific API consumer - component
         */
        public ApiSettingsAccess.ApiConsumerSettingsSerializable GetComponentCredentials(string apiUserName)
        {
            // Existing API consumer settings
            ApiConsumerEntry apiConsumerDb = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Read))
            {
                // Component counterpart of GetCustomerCredentials: the same Type-plus-username
                // match, and the same exception type when the row is absent.
                apiConsumerDb = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.ComponentCredentials && o.ApiUsername.Equals(apiUserName)).FirstOrDefault();
            }

            // Output object
            if (apiConsumerDb != null)
            {
                return JsonConvert.DeserializeObject<ApiSettingsAccess.ApiConsumerSettingsSerializable>(apiConsumerDb.Details);
            }
            else
            {
                throw WELVALIA.Services.Interfaces.Exceptions.WelvaliaItemNotFoundException.Create("ApiConsumer - ComponentCredentials", apiUserName);
            }

        }

        /*
         * Get specific API consumer - customer & compoment
         */
        public ApiSettingsAccess.ApiConsumerSettingsSerializable GetCustomerAndComponentCredentialsByUsername(string apiUserName, bool includeComponentCred)
        {
            // Is the API enabled in core settings?
            var coreSettingsAccess = new CoreSettingsAccess(this);
            // The API flag is read once per call, before the consumer query, through a
            // CoreSettingsAccess built over this provider. Its value drives both the early exit
            // and the type filter below.
            var componentsApiEnabled = coreSettingsAccess.GetApiEnabled();
            // Of the four combinations of the two flags, only includeComponentCred false with the
            // API disabled returns null without opening a context on ApiConsumers.
            if (!includeComponentCred && !componentsApiEnabled)
            {
                // We're not interested in component credentials (= no "AND" part)
                // + API is disabled in core settings
                return null;
            }

            // Existing API consumer settings
            ApiConsumerEntry apiConsumerDb = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.ApiConsumers, ContextForEntity.CoreSettings }, StorageAccessType.Read))
            {
                // Filter by Type
                IQueryable<ApiConsumerEntry> queryConsumers = setSetting.ApiConsumers;
                // Trace of the filter: include true with the API enabled matches customer or
                // component rows; include true with the API disabled matches component rows only;
                // include false with the API enabled matches customer rows only. Example: a
                // customer username looked up with include true while the API is disabled is not
                // found, and the method returns null.
                if (includeComponentCred && componentsApiEnabled)
                {
                    // All API consumers
                    queryConsumers = queryConsumers.Where(o => o.Type == CredentialsType.ComponentCredentials || o.Type == CredentialsType.CustomerCredentials);
                }
                else if (includeComponentCred)
                {
                    // Only components - API is disabled
                    queryConsumers = queryConsumers.Where(o => o.Type == CredentialsType.ComponentCredentials);
                }
                else
                {
                    // Only customers
                    queryConsumers = queryConsumers.Where(o => o.Type == CredentialsType.CustomerCredentials);
                }
                // Filter by username
                apiConsumerDb = queryConsumers.Where(o => o.ApiUsername.Equals(apiUserName)).FirstOrDefault();
            }

            // Output object
            if (apiConsumerDb != null)
            {
                // When both types are allowed and the same username exists under both,
                // FirstOrDefault returns one of the two rows, with no preference between them.
                return JsonConvert.DeserializeObject<ApiSettingsAccess.ApiConsumerSettingsSerializable>(apiConsumerDb.Details);
            }
            else
            {
                // Callers must test the result for null.
                return null;
            }
        }

        /*
         * Add API consumer settings
         */
        public void AddApiConsumer(Core.SettingsAccess.ApiSettingsAccess.ApiConsumerSettingsSerializable apiConsumerSettingsSerializable)
        {
            // Serialize object
            var jsonString = JsonConvert.SerializeObject(apiConsumerSettingsSerializable);

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Write))
            {
                // Uniqueness is checked per (Type, ApiUsername), so the same username may exist
                // once under each credential type. The JSON was produced before the context
                // opened, so a serialization failure throws without touching the database.
                if (setSetting.ApiConsumers.Where(o => o.Type == apiConsumerSettingsSerializable.Type && o.ApiUsername.Equals(apiConsumerSettingsSerializable.ApiUsername)).FirstOrDefault() != null)
                {
                    // API consumer already exists, you can update it!
                    throw WelvaliaItemExistsException.Create("ApiConsumer", apiConsumerSettingsSerializable.ApiUsername);
                }
                else
                {
                    // Save into DB
                    setSetting.ApiConsumers.Add(new ApiConsumerEntry { ApiUsername = apiConsumerSettingsSerializable.ApiUsername, Type = apiConsumerSettingsSerializable.Type, Name = apiConsumerSettingsSerializable.Name, Details = jsonString });
                    // Type, ApiUsername and Name are copied into their own columns for lookups,
                    // while Details keeps the full object. The save happens only on this branch.
                    setSetting.SaveChanges();
                }
            }

        }

        /*
         * Update API consumer settings
         */
        public void UpdateApiConsumer(ApiSettingsAccess.ApiConsumerSettingsSerializable apiConsumerSettingsSerializable)
        {
            // Serialize object
            var jsonString = JsonConvert.SerializeObject(apiConsumerSettingsSerializable);

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Write))
            {
                // The row is found by the Type and ApiUsername carried inside the incoming object,
                // so neither can be changed through this method: a changed value makes the lookup
                // miss, and the method throws.
                var apiConsumerDb = setSetting.ApiConsumers.Where(o => o.Type == apiConsumerSettingsSerializable.Type && o.ApiUsername.Equals(apiConsumerSettingsSerializable.ApiUsername)).FirstOrDefault();
                if(apiConsumerDb == null)
                {
                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiConsumerSettingsSerializable.ApiUsername);
                }
                // This writes back the Type the lookup just matched, so only Details actually
                // changes. The Name column stays as it was when the row was added, even if the
                // object's Name differs.
                apiConsumerDb.Type = apiConsumerSettingsSerializable.Type;
                apiConsumerDb.Details = jsonString;
                setSetting.SaveChanges();
            }

        }

        /*
         * Delete customer API consumer
         */
        public void DeleteCustomerApiConsumer(string apiUserName)
        {
            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Write))
            {
                // Removes only the CustomerCredentials row for this username; rows of other types
                // with the same username stay in place.
                var apiConsumerDb = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.CustomerCredentials && o.ApiUsername.Equals(apiUserName)).FirstOrDefault();
                if (apiConsumerDb == null)
                {
                    // When the row is missing, nothing is removed and SaveChanges is never
                    // reached.
                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiUserName);
                }
                setSetting.ApiConsumers.Remove(apiConsumerDb);
                setSetting.SaveChanges();
            }
        }

        /*
         * Delete component API consumer
         */
        public void DeleteComponentApiConsumer(string apiUserName)
        {
            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Write))
            {
                // Component credentials only; a customer or web admin entry with the same username
                // is left alone.
                var apiConsumerDb = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.ComponentCredentials && o.ApiUsername.Equals(apiUserName)).FirstOrDefault();
                if (apiConsumerDb == null)
                {
                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiUserName);
                }
                setSetting.ApiConsumers.Remove(apiConsumerDb);
                setSetting.SaveChanges();
            }
        }
        /*
         * Delete webadmin API consumer
         */
        public void DeleteWebAdminApiConsumer(string apiUserName)
        {
            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ApiConsumers, StorageAccessType.Write))
            {
                // Web admin credentials only. Since normalized usernames are uppercase, the
                // argument must match the stored form for the lookup to succeed, subject to how
                // the store compares strings.
                var apiConsumerDb = setSetting.ApiConsumers.Where(o => o.Type == CredentialsType.WebAdminCredentials && o.ApiUsername.Equals(apiUserName)).FirstOrDefault();
                if (apiConsumerDb == null)
                {
                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiUserName);
                }
                setSetting.ApiConsumers.Remove(apiConsumerDb);
                setSetting.SaveChanges();
            }
        }

        /*
         * COMPONENT MANAGEMENT
         */
        /*
         * Find a component ID by machine name and component type
         */
        public string FindByMachineName(string componentId, string componentType)
        {
            // No MachineName is stored anymore
            return null;
        }

        /*
         * Get specific component
         */
        public T GetComponent<T>(string componentId, string componentType)
        {
            // Existing component
            DbComponentEntry dbComponent = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Components, StorageAccessType.Read))
            {
                // Components are keyed by (ComponentId, ComponentType), so the same id under
                // another type is a separate row.
                dbComponent = setSetting.Components.Where(c => c.ComponentId.Equals(componentId) && c.ComponentType.Equals(componentType)).FirstOrDefault();
            }

            // Output object
            if (dbComponent != null)
            {
                // Details is deserialized into whatever T the caller names; no check is made here
                // that the stored JSON describes that type.
                return JsonConvert.DeserializeObject<T>(dbComponent.Details);
            }
            else
            {
                // A missing component returns default(T): null for reference types and the zero
                // value for value types, with no exception.
                return default(T);
            }
        }
        
        /*
         * Get component settings that are needed for migration (Components table)
         */
        public void GetComponentSettingsToMigrate(string componentType, out bool? enabled, out bool? allowNon2FA)
        {
            // Both outputs start as null. Callers therefore get null, null for component types
            // other than the two handled below, and for a handled type whose old entry has already
            // been migrated.
            enabled = null;
            allowNon2FA = null;

            Logger.Trace("Getting component settings to migrate: {0}", componentType);
            // Only these two literal types can have an old single entry to migrate; any other type
            // returns right after the trace message.
            if (componentType == "iis_owa" || componentType == "iis_owa_ctrl_panel")
            {
                Logger.Trace("Is OWA/ECP, some migrations possible");

                // OWA/ECP existence check - all these methods should be always distinct - if key does not exist,
                // without these checks the program will create it
                // 1. OWA/ECP -  read - 2.8 > platforms > IIS introduces counted platforms, based on WebApp key type...
                Logger.Trace("Getting old single OWA/ECP items (pre-2.8)");
                // The ComponentId of the old single entry is derived from the component type: the
                // type is mapped to a web app key enum value, and that value's string form is used
                // as the id.
                var owaKey = WELVALIA.Services.Interfaces.StringEnums.StringEnums.GetStringValue(WELVALIA.Services.Interfaces.DefaultComponentTypesConversions.ToWebAppKey(componentType));
                Logger.Trace("Searching for key: {0}", owaKey);
                // 1. OWA/ECP -  write - 2.8 > platforms > IIS introduces counted platforms, based on WebApp key type...
                Logger.Trace("Getting old single OWA/ECP items (pre-2.8)");
                // Opened for write even though the first step is a read, because a found entry is
                // deleted through this same context.
                using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Components, StorageAccessType.Write))
                {
                    // The lookup needs both the derived id and the original component type,
                    // matching the (id, type) key that SetComponent writes.
                    var owa = setSetting.Components.Where(c => c.ComponentId.Equals(owaKey) && c.ComponentType.Equals(componentType)).FirstOrDefault();

                    // Only if component id exists in DB
                    if (owa != null)
                    {
                        Logger.Trace("Key found with details: {0}", owa.Details);

                        // There still exists single OWA/ECP settings
                        // Old IISFilterEnvironmentSettingsSerializable
                        var iisFilterEnvironmentSettingsSerializable = JsonConvert.DeserializeObject<WELVALIA.Core.Services.ComponentRegistration.ComponentRegistration_IISFilter.IISFilterEnvironmentSettingsSerializable>(owa.Details);

                        Logger.Trace("Key found with settings: {0}, {1}", iisFilterEnvironmentSettingsSerializable.Enabled,
                                                                          iisFilterEnvironmentSettingsSerializable.AllowNon2FAUsers);

                        // Fill out settings to migrate
                        enabled = iisFilterEnvironmentSettingsSerializable.Enabled;
                        // Values are copied to the outputs before the row is removed, so the
                        // caller receives them although the entry no longer exists afterwards.
                        allowNon2FA = iisFilterEnvironmentSettingsSerializable.AllowNon2FAUsers;

                        Logger.Trace("Deleting single settings item");

                        // Delete from database
                        setSetting.Components.Remove(owa);
                        // Deleting the entry makes the migration one-shot: a second call for the
                        // same type finds nothing and returns null, null. If this save throws, the
                        // out values have already been assigned.
                        setSetting.SaveChanges();
                    }
                }

            }
        }

        /*
         * Get components
         */
        public void GetComponents<T>(string componentType, Action<string, T> callback)
        {
            // Existing components
            List<DbComponentEntry> components = new List<DbComponentEntry>();

            // Load all rows by component type from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Components, StorageAccessType.Read))
            {
                // ToList runs the query while the context is open. The callback loop below runs
                // after the context is disposed, so callbacks can call back into this provider
                // without this method holding a context.
                components = setSetting.Components.Where(c => c.ComponentType.Equals(componentType)).ToList();
            }

            // Output components
            foreach (var component in components)
            {
                // Each row is deserialized just before its callback. An exception from
                // deserialization or from the callback stops the loop, so later components are not
                // reported.
                T componentDeserialized = JsonConvert.DeserializeObject<T>(component.Details);
                // The callback receives the stored ComponentId and the deserialized value; every
                // row of componentType is read as the same T.
                callback.Invoke(component.ComponentId, componentDeserialized);
            }
        }

        /*
         * Get count of components
         */
        public int GetComponentCount<T>(string componentType)
        {
            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Components, StorageAccessType.Read))
            {
                // Count runs before the using block ends, so the method returns a plain int and
                // holds nothing open. An unknown type gives zero.
                return setSetting.Components.Where(c => c.ComponentType.Equals(componentType)).Count();
            }
        }

        /*
         * Set specific component
         */
        public void SetComponent(string componentId, string componentType, object data)
        {
            // Serialize object
            var jsonString = JsonConvert.SerializeObject(data);

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Components, StorageAccessType.Write))
            {
                // Upsert keyed by (componentId, componentType): Details is replaced when the row
                // exists, otherwise a new row is inserted.
                var component = setSetting.Components.Where(c => c.ComponentId.Equals(componentId) && c.ComponentType.Equals(componentType)).FirstOrDefault();
                if (component == null)
                {
                    // Save into DB
                    setSetting.Components.Add(new DbComponentEntry { ComponentId = componentId, ComponentType = componentType, Details = jsonString });
                }
                else
                {
                    // Update DB
                    component.Details = jsonString;
                }
                setSetting.SaveChanges();
            }

        }

        /*
         * Remove specific component
         */
        public bool RemoveComponent(string componentId, string componentType)
        {
            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.RadiusClients, ContextForEntity.IdentityProviderConfigurations }, StorageAccessType.Write))
            {
                // One write context spans Components, RadiusClients and
                // IdentityProviderConfigurations, so the component and its child rows are removed
                // by a single SaveChanges.
                var component = setSetting.Components.Where(c => c.ComponentId.Equals(componentId) && c.ComponentType.Equals(componentType)).FirstOrDefault();
                if (component != null)
                {
                    // Remove from DB
                    setSetting.Components.Remove(component);
                    // Radius?
                    if (componentType == "radius")
                    {
                        // RADIUS clients point to their server through ServerId, which holds the
                        // server component's id, so every client of the removed server goes with
                        // it.
                        var radiusClients = setSetting.RadiusClients.Where(c => c.ServerId == componentId);
                        setSetting.RadiusClients.RemoveRange(radiusClients);
                    }
                    if (componentType == "identity_provider_connector")
                    {
                        // Identity provider configurations are tied to their connector the same
                        // way, through ServerId, and are removed together with it.
                        var identityProviderConfigurations = setSetting.IdentityProviderConfigurations.Where(c => c.ServerId == componentId);
                        setSetting.IdentityProviderConfigurations.RemoveRange(identityProviderConfigurations);
                    }
                    setSetting.SaveChanges();
                    // true is returned only after the save succeeds. A missing component logs at
                    // Trace and falls through to false instead of throwing, unlike the RADIUS and
                    // identity provider removers below.
                    return true;
                }
                else
                {
                    Logger.Trace("The component ({0}:{1}) for the remove was not found.", componentType, componentId);
                }
            }

            return false;
        }
        
        /*
         * Get RADIUS client settings
         */
        public RadiusSettingsAccess.RadiusClientSettingsSerializable GetRadiusClient(string clientId, string serverId)
        {
            // Existing component
            RadiusClientEntry dbRadiusClient = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.RadiusClients }, StorageAccessType.Read))
            {
                // Check whether server exists
                if (!setSetting.Components.Any(c => c.ComponentId.Equals(serverId) && c.ComponentType.Equals("radius")))
                {
                    // Server does not exist
                    throw WelvaliaItemNotFoundException.Create("RADIUS server", serverId);
                }
                // Load client
                dbRadiusClient = setSetting.RadiusClients.Where(r => r.ClientId.Equals(clientId) && r.ServerId.Equals(serverId)).FirstOrDefault();
            }

            // Output object
            if (dbRadiusClient != null)
            {
                // Client rows are keyed by (ClientId, ServerId), so the same client id may exist
                // under several servers. Because the server check runs first, an unknown server
                // always reports the server, never the client.
                return JsonConvert.DeserializeObject<RadiusSettingsAccess.RadiusClientSettingsSerializable>(dbRadiusClient.Details);
            }
            else
            {
                // Reached only when the server exists but the (clientId, serverId) pair does not.
                throw WelvaliaItemNotFoundException.Create("RADIUS client", clientId);
            }
        }

        /*
         * Set RADIUS client settings
         */
        public void SetRadiusClient(string clientId, string serverId, RadiusSettingsAccess.RadiusClientSettingsSerializable data)
        {
            // Serialize object
            var jsonString = JsonConvert.SerializeObject(data);

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.RadiusClients }, StorageAccessType.Write))
            {
                // Check whether server exists
                if (!setSetting.Components.Any(c => c.ComponentId.Equals(serverId) && c.ComponentType.Equals("radius")))
                {
                    // Server does not exist
                    throw WelvaliaItemNotFoundException.Create("RADIUS server", serverId);
                }
                // Upsert of the client under an existing server. A client cannot be created for an
                // id that is not a registered radius component, because the check above throws
                // first.
                var dbRadiusClient = setSetting.RadiusClients.Where(r => r.ClientId.Equals(clientId) && r.ServerId.Equals(serverId)).FirstOrDefault();
                if (dbRadiusClient == null)
                {
                    // Save into DB
                    setSetting.RadiusClients.Add(new RadiusClientEntry { ClientId = clientId, ServerId = serverId, Details = jsonString });
                }
                else
                {
                    // Update DB
                    dbRadiusClient.Details = jsonString;
                }
                setSetting.SaveChanges();
            }
        }
        
        /*
         * Remove RADIUS client
         */
        public void RemoveRadiusClient(string clientId, string serverId)
        {
            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.RadiusClients }, StorageAccessType.Write))
            {
                // Check whether server exists
                if (!setSetting.Components.Any(c => c.ComponentId.Equals(serverId) && c.ComponentType.Equals("radius")))
                {
                    // Server does not exist
                    throw WelvaliaItemNotFoundException.Create("RADIUS server", serverId);
                }
                // A missing client throws, unlike RemoveComponent, which returns false for a
                // missing component.
                var dbRadiusClient = setSetting.RadiusClients.Where(r => r.ClientId.Equals(clientId) && r.ServerId.Equals(serverId)).FirstOrDefault();
                if (dbRadiusClient == null)
                {
                    // Client does not exists
                    throw WelvaliaItemNotFoundException.Create("RADIUS client", clientId);
                }
                else
                {
                    // Remove from DB
                    setSetting.RadiusClients.Remove(dbRadiusClient);
                }
                // Reached only after Remove; the missing-client branch throws before getting here.
                setSetting.SaveChanges();
            }
        }

        /*
         * Get RADIUS client list
         */
        public IReadOnlyList<RadiusSettingsAccess.RadiusClientSettingsSerializable> GetRadiusClientList(string serverId)
        {
            // Output
            List<RadiusSettingsAccess.RadiusClientSettingsSerializable> result = new List<RadiusSettingsAccess.RadiusClientSettingsSerializable>();
            // Result from DB
            List<RadiusClientEntry> dbRadiusClients = new List<RadiusClientEntry>();

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.RadiusClients }, StorageAccessType.Read))
            {
                // Check whether server exists
                if (!setSetting.Components.Any(c => c.ComponentId.Equals(serverId) && c.ComponentType.Equals("radius")))
                {
                    // Server does not exist
                    throw WelvaliaItemNotFoundException.Create("RADIUS server", serverId);
                }
                // The existence check runs first, so an unknown server throws instead of returning
                // an empty list, while a known server with no clients returns an empty list.
                dbRadiusClients = setSetting.RadiusClients.Where(r => r.ServerId.Equals(serverId)).ToList();
            }

            // Iterating through DB results
            foreach (var rc in dbRadiusClients)
            {
                // Deserialized after the context is closed, one object per row, in the order the
                // rows were loaded.
                result.Add(JsonConvert.DeserializeObject<RadiusSettingsAccess.RadiusClientSettingsSerializable>(rc.Details));
            }

            // Output objects
            return result;
        }

        /*
         * IDENTITY PROVIDER CONFIGURATIONS
         */
        /*
         * Get IDENTITY PROVIDER CONFIGURATION settings
         */
        public IdentityProviderSettingsAccess.IdentityProviderConfigurationSerializable GetIdentityProviderConfiguration(string configurationId, string serverId)
        {
            // Existing component
            IdentityProviderConfigurationEntry dbIdentityProviderConfiguration = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.IdentityProviderConfigurations }, StorageAccessType.Read))
            {
                // Check whether server exists
                if (!setSetting.Components.Any(c => c.ComponentId.Equals(serverId) && c.ComponentType.Equals("identity_provider_connector")))
                {
                    // Server does not exist
                    throw WelvaliaItemNotFoundException.Create("Identity Provider Connector", serverId);
                }
                // Load client
                dbIdentityProviderConfiguration = setSetting.IdentityProviderConfigurations.Where(r => r.ConfigurationId.Equals(configurationId) && r.ServerId.Equals(serverId)).FirstOrDefault();
            }

            // Output object
            if (dbIdentityProviderConfiguration != null)
            {
                // Same pattern as GetRadiusClient, using component type
                // identity_provider_connector and rows keyed by (ConfigurationId, ServerId).
                return JsonConvert.DeserializeObject<IdentityProviderSettingsAccess.IdentityProviderConfigurationSerializable>(dbIdentityProviderConfiguration.Details);
            }
            else
            {
                throw WelvaliaItemNotFoundException.Create("Identity Provider configuration", configurationId);
            }
        }
        
        /*
         * Set IDENTITY PROVIDER CONFIGURATION settings
         */
        public void SetIdentityProviderConfiguration(string configurationId, string serverId, IdentityProviderSettingsAccess.IdentityProviderConfigurationSerializable data)
        {
            // Serialize object
            var jsonString = JsonConvert.SerializeObject(data);

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.IdentityProviderConfigurations }, StorageAccessType.Write))
            {
                // Check whether server exists
                if (!setSetting.Components.Any(c => c.ComponentId.Equals(serverId) && c.ComponentType.Equals("identity_provider_connector")))
                {
                    // Server does not exist
                    throw WelvaliaItemNotFoundException.Create("Identity Provider Connector", serverId);
                }
                // Upsert under an existing connector; the check above prevents configurations for
                // ids that are not registered identity_provider_connector components.
                var dbIdentityProviderConfiguration = setSetting.IdentityProviderConfigurations.Where(r => r.ConfigurationId.Equals(configurationId) && r.ServerId.Equals(serverId)).FirstOrDefault();
                if (dbIdentityProviderConfiguration == null)
                {
                    // Save into DB
                    setSetting.IdentityProviderConfigurations.Add(new IdentityProviderConfigurationEntry { ConfigurationId = configurationId, ServerId = serverId, Details = jsonString });
                }
                else
                {
                    // Update DB
                    dbIdentityProviderConfiguration.Details = jsonString;
                }
                setSetting.SaveChanges();
            }
        }
        
        /*
         * Remove IDENTITY PROVIDER CONFIGURATION
         */
        public void RemoveIdentityProviderConfiguration(string configurationId, string serverId)
        {
            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.IdentityProviderConfigurations }, StorageAccessType.Write))
            {
                // Check whether server exists
                if (!setSetting.Components.Any(c => c.ComponentId.Equals(serverId) && c.ComponentType.Equals("identity_provider_connector")))
                {
                    // Server does not exist
                    throw WelvaliaItemNotFoundException.Create("Identity Provider Connector", serverId);
                }
                // A missing configuration throws only after the connector check has passed, so the
                // error names the configuration.
                var dbIdentityProviderConfiguration = setSetting.IdentityProviderConfigurations.Where(r => r.ConfigurationId.Equals(configurationId) && r.ServerId.Equals(serverId)).FirstOrDefault();
                if (dbIdentityProviderConfiguration == null)
                {
                    // Client does not exists
                    throw WelvaliaItemNotFoundException.Create("Identity Provider configuration", configurationId);
                }
                else
                {
                    // Remove from DB
                    setSetting.IdentityProviderConfigurations.Remove(dbIdentityProviderConfiguration);
                }
                setSetting.SaveChanges();
            }
        }

        /*
         * Get IDENTITY PROVIDER CONFIGURATION list
         */
        public IReadOnlyList<IdentityProviderSettingsAccess.IdentityProviderConfigurationSerializable> GetIdentityProviderConfigurationList(string serverId)
        {
            // Output
            List<IdentityProviderSettingsAccess.IdentityProviderConfigurationSerializable> result = new List<IdentityProviderSettingsAccess.IdentityProviderConfigurationSerializable>();
            // Result from DB
            List<IdentityProviderConfigurationEntry> dbIdentityProviderConfigurations = new List<IdentityProviderConfigurationEntry>();

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(new List<ContextForEntity> { ContextForEntity.Components, ContextForEntity.IdentityProviderConfigurations }, StorageAccessType.Read))
            {
                // Check whether server exists
                if (!setSetting.Components.Any(c => c.ComponentId.Equals(serverId) && c.ComponentType.Equals("identity_provider_connector")))
                {
                    // Server does not exist
                    throw WelvaliaItemNotFoundException.Create("Identity Provider Connector", serverId);
                }
                // An unknown connector throws; a known connector with no configurations returns an
                // empty list.
                dbIdentityProviderConfigurations = setSetting.IdentityProviderConfigurations.Where(w => w.ServerId.Equals(serverId)).ToList();
            }

            // Iterating through DB results
            foreach (var rc in dbIdentityProviderConfigurations)
            {
                result.Add(JsonConvert.DeserializeObject<IdentityProviderSettingsAccess.IdentityProviderConfigurationSerializable>(rc.Details));
            }

            // Output objects
            return result;
        }

        /*
         * INVITATIONS
         */
        /*
         * Get invitation
         */
        public InvitationSettingsAccess.InvitationSerializable GetInvitation(string name)
        {
            // Invitations are looked up by Name, the same column SetInvitation uses as its upsert
            // key.
            InvitationEntry dbInvitation = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Invitations, StorageAccessType.Read))
            {
                dbInvitation = setSetting.Invitations.Where(e => e.Name.Equals(name)).FirstOrDefault();
            }

            // Cast object
            if (dbInvitation != null)
            {
                // The full invitation is rebuilt from Details; the Name and Code columns exist for
                // lookups.
                return JsonConvert.DeserializeObject<InvitationSettingsAccess.InvitationSerializable>(dbInvitation.Details);
            }
            else
            {
                // A missing name throws rather than returning null, unlike
                // GetComponentTypeSettings, which returns null when nothing is stored.
                throw WelvaliaItemNotFoundException.Create("Invitation", name);
            }
        }

        /*
         * Get invitations by code (groups may have same invite codes)
         */
        public IReadOnlyList<InvitationSettingsAccess.InvitationSerializable> GetInvitationsByCode(string code)
        {
            // Invitation instances
            List<InvitationEntry> dbInvitations = new List<InvitationEntry>();

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Invitations, StorageAccessType.Read))
            {
                // Several invitations may share a code, so every match is returned. No match gives
                // an empty list, not an exception.
                dbInvitations = setSetting.Invitations.Where(e => e.Code.Equals(code)).ToList();
            }

            // Cast object
            return dbInvitations.Select(e => JsonConvert.DeserializeObject<InvitationSettingsAccess.InvitationSerializable>(e.Details)).ToList();
        }

        /*
         * Set new invitation
         */
        public void SetInvitation(InvitationSettingsAccess.InvitationSerializable data)
        {
            // Serialize object
            var jsonString = JsonConvert.SerializeObject(data);

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Invitations, StorageAccessType.Write))
            {
                // Get existing invitation
                var invitationEntry = setSetting.Invitations.Where(e => e.Name.Equals(data.Name)).FirstOrDefault();

                // Upsert keyed by data.Name. Name itself is never rewritten on an existing row,
                // since it is the lookup key.
                if(invitationEntry == null)
                {
                    setSetting.Invitations.Add(new InvitationEntry { Name = data.Name, Code = data.Code, Details = jsonString });
                }
                else
                {
                    // The Code column is refreshed together with Details, so GetInvitationsByCode
                    // keeps matching the code stored inside the JSON.
                    invitationEntry.Code = data.Code;
                    invitationEntry.Details = jsonString;
                }

                setSetting.SaveChanges();
            }
        }

        /*
         * Get all invitations
         */
        public IReadOnlyList<InvitationSettingsAccess.InvitationSerializable> GetInvitations()
        {
            // Result from DB
            List<InvitationEntry> dbInvitations = new List<InvitationEntry>();

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.Invitations, StorageAccessType.Read))
            {
                // Loads every invitation row inside the context; deserialization happens after the
                // context is closed.
                dbInvitations = setSetting.Invitations.ToList();
            }

            // Cast object
            return dbInvitations.Select(e => JsonConvert.DeserializeObject<InvitationSettingsAccess.InvitationSerializable>(e.Details)).ToList();
        }
        
        /*
         * Get component type settings
         */
        public ComponentTypeSettingsAccess.ComponentTypeSettingsSerializable GetComponentTypeSettings(string componentType)
        {
            // New settings index by component type
            ComponentTypeOptionsEntry settingsEntry = null;

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ComponentTypesOptions, StorageAccessType.Read))
            {
                // Get new component type settings
                settingsEntry = setSetting.ComponentTypesOptions.Where(o => o.ComponentType.Equals(componentType)).FirstOrDefault();
            }

            // Output object or null in case there are no settings yet
            if (settingsEntry != null)
            {
                // One settings record per component type, rebuilt from its Details JSON.
                return JsonConvert.DeserializeObject<ComponentTypeSettingsAccess.ComponentTypeSettingsSerializable>(settingsEntry.Details);
            }

            // null means no settings have been stored for this type yet, so callers must handle
            // null instead of catching an exception.
            return null;
        }

        /*
         * Set component type settings
         */
        public void SetComponentTypeSettings(string componentType, ComponentTypeSettingsAccess.ComponentTypeSettingsSerializable data)
        {
            // Serialize object
            var jsonString = JsonConvert.SerializeObject(data);

            // Load rows from DB
            using (var setSetting = _storageWrapper.GetDbContext(ContextForEntity.ComponentTypesOptions, StorageAccessType.Write))
            {
                // Upsert keyed by componentType alone. The whole Details JSON is replaced, so
                // nothing from the previous record survives unless it is present in data.
                var settingsEntry = setSetting.ComponentTypesOptions.Where(o => o.ComponentType.Equals(componentType)).FirstOrDefault();
                if(settingsEntry == null)
                {
                    setSetting.ComponentTypesOptions.Add(new ComponentTypeOptionsEntry { ComponentType = componentType, Details = jsonString });
                }
                else
                {
                    settingsEntry.Details = jsonString;
                }
                setSetting.SaveChanges();
            }
        }
    }
}
