/*
 * Wraps another ISettingsProvider and serves API consumer credentials and core settings from
 * in-memory collections filled at construction. Component lookups are held in a MemoryCache for
 * ten seconds, and every other call is forwarded unchanged to the wrapped provider. Writes to
 * credentials or core settings go to the wrapped provider first and then patch the matching
 * in-memory collection under that group's write lock, while reads take the group's read lock.
 * Credentials and core settings each have their own lock and their own fall-back flag, so trouble
 * in one group leaves the other cached. In the write paths and the bulk reads, an exception or an
 * unexpected cache state is logged and switches that group to the wrapped provider for the rest of
 * the instance's life.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.Caching;
using WELVALIA.Core.SettingsAccess;
using static WELVALIA.Core.SettingsAccess.ApiSettingsAccess;
using static WELVALIA.Core.SettingsAccess.ComponentTypeSettingsAccess;
using static WELVALIA.Core.SettingsAccess.IdentityProviderSettingsAccess;
using static WELVALIA.Core.SettingsAccess.InvitationSettingsAccess;
using static WELVALIA.Core.SettingsAccess.RadiusSettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using Force.DeepCloner;
using NLog;

namespace WELVALIA.Core.Settings
{
    /// <summary>
    /// Forwards every ISettingsProvider call to _underlyingStorage and adds caching only for the
    /// credential, core-setting and component methods. Methods for invitations, radius clients,
    /// component type settings, old values and identity provider configurations go straight
    /// through.
    /// </summary>
    public class PermanentCachingSettingsProvider : PermanentCachingBase, ISettingsProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Both locks are static, so every instance of this class shares them, while the
        /// dictionaries, list and flags they guard belong to each instance. This lock covers both
        /// credential dictionaries, and the next one covers the core-settings list.
        /// </summary>
        private static ReaderWriterLockSlim _rwLockApiCredentials = new ReaderWriterLockSlim();
        private static ReaderWriterLockSlim _rwLockCoreSettings = new ReaderWriterLockSlim();

        private readonly ISettingsProvider _underlyingStorage;
        /// <summary>
        /// Once true, every credential method skips the dictionaries and calls _underlyingStorage
        /// directly. Only UnloadCacheApiCredentials sets it, and nothing in this class sets it
        /// back. It is volatile because it is read before any lock is taken, so a change made on
        /// one thread is seen by the next check on another.
        /// </summary>
        private volatile bool _forceUseUnderlyingStorageApiCredentials;
        /// <summary>
        /// Plays the same role as the flag above for the core-settings methods and is set only by
        /// UnloadCacheCoreSettings.
        /// </summary>
        private volatile bool _forceUseUnderlyingStorageCoreSettings;
        /// <summary>
        /// Holds only GetComponent results, each for ten seconds; credentials and core settings use
        /// the fields below instead.
        /// </summary>
        private readonly ObjectCache _cache = new MemoryCache("WelvaliaSettingsProviderCache");
        /// <summary>
        /// Keyed by ApiUsername. Customer and component credentials share this key space, so a
        /// customer and a component with the same username cannot both be cached: Dictionary.Add
        /// throws on the second one.
        /// </summary>
        private Dictionary<string, ApiConsumerSettingsSerializable> _apiCredentials_customerAndComponent = new Dictionary<string, ApiConsumerSettingsSerializable>();
        /// <summary>
        /// Web admin credentials live apart, so a web admin may share a username with a customer or
        /// component entry without a clash.
        /// </summary>
        private Dictionary<string, ApiConsumerSettingsSerializable> _apiCredentials_webconsole = new Dictionary<string, ApiConsumerSettingsSerializable>();
        /// <summary>
        /// Holds flat scope/key/value entries, and every lookup scans the whole list.
        /// SetCoreSetting keeps at most one entry per scope and key pair.
        /// </summary>
        private List<DbCoreSettingsEntry> _coreSettingsList = new List<DbCoreSettingsEntry>();

        public PermanentCachingSettingsProvider(ISettingsProvider underlyingStorage)
        {
            // Stored before the loads below, since both read everything from it.
            _underlyingStorage = underlyingStorage;
            // With useCopy false, the read methods hand out the cached objects themselves instead
            // of DeepClone copies. A caller that changes a returned object therefore changes the
            // cached entry as well.
            useCopy = false;
            // Both groups are loaded eagerly. A failed load does not throw from the constructor;
            // it leaves that group switched to the underlying storage.
            LoadApiCredentials();
            LoadCoreSettings();
        }

        /// <summary>
        /// Turns the credential cache off for the life of this instance. The flag and the nulled
        /// dictionaries change together under the write lock, so no reader inside the read lock
        /// sees the change half-done. The error is logged after the lock is released.
        /// </summary>
        private void UnloadCacheApiCredentials()
        {
            WithWriteLock(_rwLockApiCredentials,
                () =>
                {
                    _forceUseUnderlyingStorageApiCredentials = true;
                    _apiCredentials_customerAndComponent = null;
                    _apiCredentials_webconsole = null;
                });
            Logger.Error("Error occured in PermanentCachingStorage, using DB connection only (ApiCredentials)");
        }

        /// <summary>
        /// Same as UnloadCacheApiCredentials, but for the core-settings list and its flag.
        /// </summary>
        private void UnloadCacheCoreSettings()
        {
            WithWriteLock(_rwLockCoreSettings,
                () =>
                {
                    _forceUseUnderlyingStorageCoreSettings = true;
                    _coreSettingsList = null;
                });
            Logger.Error("Error occured in PermanentCachingStorage, using DB connection only (CoreSettings)");
        }

        /// <summary>
        /// Fills both credential dictionaries from GetAllApiConsumers in one pass under the write
        /// lock. A failure is only recorded inside the lock, and UnloadCacheApiCredentials runs
        /// after WithWriteLock returns, because that method calls WithWriteLock on the same lock
        /// itself.
        /// </summary>
        private void LoadApiCredentials()
        {

            // Set inside the lambda and read after it, to carry a failure out of the locked
            // section.
            bool unloadCache = false;

            WithWriteLock(
                _rwLockApiCredentials,
                () =>
                {
                    // The try also covers the storage call, so an unreachable store at
                    // construction ends with the credential cache off rather than an exception.
                    try
                    {
                        var allApiConsumers = _underlyingStorage.GetAllApiConsumers();
                        // Cleared first, so a load starts from empty dictionaries instead of
                        // adding to earlier entries.
                        _apiCredentials_customerAndComponent.Clear();
                        _apiCredentials_webconsole.Clear();
                        foreach (var apiConsumer in allApiConsumers)
                        {
                            // Customer and component credentials share one dictionary, web admin ones have their own. Any
                            // other type aborts the whole load.
                            if (apiConsumer.Type == CredentialsType.CustomerCredentials || apiConsumer.Type == CredentialsType.ComponentCredentials)
                            {
                                // Uses Add, not the indexer. A second consumer with the same
                                // username throws and lands in the catch, which turns the cache
                                // off instead of silently keeping one of the two.
                                _apiCredentials_customerAndComponent.Add(apiConsumer.ApiUsername,
                                    apiConsumer);
                            }
                            else if (apiConsumer.Type == CredentialsType.WebAdminCredentials)
                            {
                                _apiCredentials_webconsole.Add(apiConsumer.ApiUsername, apiConsumer);
                            }
                            else
                            {
                                throw new Exception("Unhandled type");
                            }
                        }
                        // Each consumer either lands in exactly one dictionary or throws, so this
                        // compares totals. For example, 3 customer, 1 component and 2 web admin
                        // consumers give 4 + 2 = 6, which must equal the 6 returned by storage.
                        if (_apiCredentials_customerAndComponent.Count + _apiCredentials_webconsole.Count != allApiConsumers.Count)
                        {
                            throw new Exception("Cache LoadApiCredentials not succesfull");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex,
                            "Error occured, turning off cache, " + GetCaller("LoadApiCredentials") + ".");
                        unloadCache = true;
                    }
                });

            if (unloadCache)
            {
                UnloadCacheApiCredentials();
            }
        }

        /// <summary>
        /// Flattens the scope-to-key/value dictionaries from GetAllCoreSettings into
        /// _coreSettingsList under the write lock. It uses the same record-then-unload pattern as
        /// LoadApiCredentials, and a storage failure here also just turns the core-settings cache
        /// off.
        /// </summary>
        private void LoadCoreSettings()
        {

            bool unloadCache = false;

            WithWriteLock(
                _rwLockCoreSettings,
                () =>
                {
                    try
                    {
                        var allCoreSettings = _underlyingStorage.GetAllCoreSettings();
                        int totalItemCount = 0;
                        foreach (var scop in allCoreSettings)
                        {
                            foreach (var entry in scop.Value)
                            {
                                // Entries are appended without clearing the list first. The count
                                // check below therefore holds only when the list starts empty, as
                                // it does for the call from the constructor.
                                _coreSettingsList.Add(new DbCoreSettingsEntry
                                {
                                    Scope = scop.Key,
                                    Key = entry.Key,
                                    Value = entry.Value
                                });
                            }
                            // For example, scope A with 2 keys and scope B with 3 keys give a
                            // totalItemCount of 5 and five list entries.
                            totalItemCount += scop.Value.Count;
                        }
                        // Compares the number of values reported by storage with the entries now
                        // in the list.
                        if (totalItemCount != _coreSettingsList.Count)
                        {
                            throw new Exception("Cache LoadCoreSettings not succesfull");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex,
                            "Error occured, turning off cache, " + GetCaller("LoadCoreSettings") + ".");
                        unloadCache = true;
                    }
                });

            if (unloadCache)
            {
                UnloadCacheCoreSettings();
            }
        }

        /// <summary>
        /// Writes to storage first, then mirrors the new consumer into the dictionary for its type.
        /// The storage call sits outside the try, so this method's catch does not handle its
        /// exceptions and they do not turn the cache off. A problem found afterwards in the cache
        /// is only logged, and it switches the credential cache off.
        /// </summary>
        public void AddApiConsumer(ApiConsumerSettingsSerializable apiConsumerSettingsSerializable)
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                bool unloadCache = false;

                WithWriteLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        _underlyingStorage.AddApiConsumer(apiConsumerSettingsSerializable);

                        try
                        {
                            if (apiConsumerSettingsSerializable.Type == CredentialsType.CustomerCredentials || apiConsumerSettingsSerializable.Type == CredentialsType.ComponentCredentials)
                            {
                                ApiConsumerSettingsSerializable apiConsumerSettings;
                                // A consumer already cached under this username means the cache
                                // and storage disagree after the storage add. The exception is
                                // caught below, so the caller does not see it; the cache is
                                // switched off instead.
                                if (_apiCredentials_customerAndComponent.TryGetValue(apiConsumerSettingsSerializable.ApiUsername, out apiConsumerSettings))
                                {
                                    throw WelvaliaItemExistsException.Create("ApiConsumer",
                                        apiConsumerSettingsSerializable.ApiUsername);
                                }
                                _apiCredentials_customerAndComponent.Add(apiConsumerSettingsSerializable.ApiUsername,
                                    apiConsumerSettingsSerializable);
                            }
                            else if (apiConsumerSettingsSerializable.Type == CredentialsType.WebAdminCredentials)
                            {
                                ApiConsumerSettingsSerializable apiConsumerSettings;
                                if (_apiCredentials_webconsole.TryGetValue(apiConsumerSettingsSerializable.ApiUsername, out apiConsumerSettings))
                                {
                                    throw WelvaliaItemExistsException.Create("ApiConsumer",
                                        apiConsumerSettingsSerializable.ApiUsername);
                                }
                                _apiCredentials_webconsole.Add(apiConsumerSettingsSerializable.ApiUsername,
                                    apiConsumerSettingsSerializable);
                            }
                            else
                            {
                                // An unknown type cannot be placed in either dictionary, so it
                                // also disables the cache.
                                throw new Exception("Unhandled type");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex,
                                "Error occured, turning off cache, " + GetCaller("AddApiConsumer") + ".");
                            unloadCache = true;
                        }
                    });

                if (unloadCache)
                {
                    UnloadCacheApiCredentials();
                }
            }
            else
            {
                // With the cache off, the write goes only to storage.
                _underlyingStorage.AddApiConsumer(apiConsumerSettingsSerializable);
            }
        }

        /// <summary>
        /// Deletes from storage first, then from the cache. The cached entry must exist and must be
        /// component credentials. A missing name, or a customer entry under that name, is logged
        /// and turns the credential cache off rather than failing the call.
        /// </summary>
        public void DeleteComponentApiConsumer(string apiUserName)
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                bool unloadCache = false;

                WithWriteLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        _underlyingStorage.DeleteComponentApiConsumer(apiUserName);

                        try
                        {
                            ApiConsumerSettingsSerializable apiConsumerSettings;
                            if (!_apiCredentials_customerAndComponent.TryGetValue(apiUserName, out apiConsumerSettings)
                                || apiConsumerSettings.Type != CredentialsType.ComponentCredentials)
                            {
                                throw WelvaliaItemNotFoundException.Create("ApiConsumer",
                                    apiUserName);
                            }

                            // A false result from Remove is treated like the mismatch above and
                            // also turns the cache off.
                            if (!_apiCredentials_customerAndComponent.Remove(apiUserName))
                            {
                                unloadCache = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex,
                                "Error occured, turning off cache, " + GetCaller("DeleteComponentApiConsumer") + ".");
                            unloadCache = true;
                        }
                    });

                if (unloadCache)
                {
                    UnloadCacheApiCredentials();
                }
            }
            else
            {
                _underlyingStorage.DeleteComponentApiConsumer(apiUserName);
            }
        }

        /// <summary>
        /// Follows the same steps as DeleteComponentApiConsumer, except that the cached entry must
        /// be customer credentials. A component entry with that username is left in place, and the
        /// cache is turned off.
        /// </summary>
        public void DeleteCustomerApiConsumer(string apiUserName)
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                bool unloadCache = false;

                WithWriteLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        _underlyingStorage.DeleteCustomerApiConsumer(apiUserName);

                        try
                        {
                            ApiConsumerSettingsSerializable apiConsumerSettings;
                            if (!_apiCredentials_customerAndComponent.TryGetValue(apiUserName, out apiConsumerSettings)
                                || apiConsumerSettings.Type != CredentialsType.CustomerCredentials)
                            {
                                throw WelvaliaItemNotFoundException.Create("ApiConsumer",
                                    apiUserName);
                            }

                            if (!_apiCredentials_customerAndComponent.Remove(apiUserName))
                            {
                                unloadCache = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex,
                                "Error occured, turning off cache, " + GetCaller("DeleteCustomerApiConsumer") + ".");
                            unloadCache = true;
                        }
                    });

                if (unloadCache)
                {
                    UnloadCacheApiCredentials();
                }
            }
            else
            {
                _underlyingStorage.DeleteCustomerApiConsumer(apiUserName);
            }
        }

        /// <summary>
        /// Follows the same steps against the web admin dictionary, which LoadApiCredentials and
        /// AddApiConsumer fill only with WebAdminCredentials.
        /// </summary>
        public void DeleteWebAdminApiConsumer(string apiUserName)
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                bool unloadCache = false;

                WithWriteLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        _underlyingStorage.DeleteWebAdminApiConsumer(apiUserName);

                        try
                        {
                            ApiConsumerSettingsSerializable apiConsumerSettings;
                            if (!_apiCredentials_webconsole.TryGetValue(apiUserName, out apiConsumerSettings)
                                || apiConsumerSettings.Type != CredentialsType.WebAdminCredentials)
                            {
                                throw WelvaliaItemNotFoundException.Create("ApiConsumer",
                                    apiUserName);
                            }

                            if (!_apiCredentials_webconsole.Remove(apiUserName))
                            {
                                unloadCache = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex,
                                "Error occured, turning off cache, " + GetCaller("DeleteWebAdminApiConsumer") + ".");
                            unloadCache = true;
                        }
                    });

                if (unloadCache)
                {
                    UnloadCacheApiCredentials();
                }
            }
            else
            {
                _underlyingStorage.DeleteWebAdminApiConsumer(apiUserName);
            }
        }

        /// <summary>
        /// Returns customer and component consumers first, then web admins, in a new list. Any
        /// exception inside the read lock is logged, turns the credential cache off and falls
        /// through to the storage call at the end.
        /// </summary>
        public IReadOnlyList<ApiConsumerSettingsSerializable> GetAllApiConsumers()
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                try
                {
                    return WithReadLock(
                        _rwLockApiCredentials,
                        () =>
                        {
                            var list = new List<ApiConsumerSettingsSerializable>();
                            // The constructor sets useCopy to false, so the else branch runs and
                            // the list holds the cached instances.
                            if (useCopy)
                            {
                                list.AddRange(_apiCredentials_customerAndComponent.Values.ToList().DeepClone());
                                list.AddRange(_apiCredentials_webconsole.Values.ToList().DeepClone());
                            }
                            else
                            {
                                list.AddRange(_apiCredentials_customerAndComponent.Values);
                                list.AddRange(_apiCredentials_webconsole.Values);
                            }

                            return list;
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex,
                        "Error occured, turning off cache, " + GetCaller("GetAllApiConsumers") + ".");
                    UnloadCacheApiCredentials();
                }
            }

            // Reached when the cache is off, whether from the start or because the catch above has
            // just turned it off.
            return _underlyingStorage.GetAllApiConsumers();
        }

        /// <summary>
        /// Filters the shared customer/component dictionary by type. ToList materialises the lazy
        /// Where inside the read lock, so enumeration finishes before the lock is released.
        /// </summary>
        public IReadOnlyList<ApiConsumerSettingsSerializable> GetAllComponentCredentials()
        {
            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                try
                {
                    return WithReadLock(
                        _rwLockApiCredentials,
                        () =>
                        {
                            var list = _apiCredentials_customerAndComponent.Values.Where(o => o.Type == CredentialsType.ComponentCredentials);
                            return useCopy ? list.ToList().DeepClone() : list.ToList();
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex,
                        "Error occured, turning off cache, " + GetCaller("GetAllComponentCredentials") + ".");
                    UnloadCacheApiCredentials();
                }
            }

            return _underlyingStorage.GetAllComponentCredentials();
        }

        /// <summary>
        /// Customer counterpart of GetAllComponentCredentials, with the same fallback on exception.
        /// </summary>
        public IReadOnlyList<ApiConsumerSettingsSerializable> GetAllCustomerCredentials()
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                try
                {
                    return WithReadLock(
                        _rwLockApiCredentials,
                        () =>
                        {
                            var list = _apiCredentials_customerAndComponent.Values.Where(o => o.Type == CredentialsType.CustomerCredentials);
                            return useCopy ? list.ToList().DeepClone() : list.ToList();
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex,
                        "Error occured, turning off cache, " + GetCaller("GetAllCustomerCredentials") + ".");
                    UnloadCacheApiCredentials();
                }
            }

            return _underlyingStorage.GetAllCustomerCredentials();
        }

        /// <summary>
        /// A cache hit needs both the username and the ComponentCredentials type. A miss throws
        /// WelvaliaItemNotFoundException to the caller; there is no try here, so a miss neither
        /// falls back to storage nor turns the cache off.
        /// </summary>
        public ApiConsumerSettingsSerializable GetComponentCredentials(string apiUserName)
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                return WithReadLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        ApiConsumerSettingsSerializable apiConsumerSettings;
                        if (_apiCredentials_customerAndComponent.TryGetValue(apiUserName, out apiConsumerSettings)
                            && apiConsumerSettings.Type == CredentialsType.ComponentCredentials)
                        {
                            return useCopy ? apiConsumerSettings.DeepClone() : apiConsumerSettings;
                        }

                        throw WelvaliaItemNotFoundException.Create("ApiConsumer - ComponentCredentials",
                            apiUserName);

                    });
            }
            return _underlyingStorage.GetComponentCredentials(apiUserName);
        }

        /// <summary>
        /// Returns null, not an exception, when nothing matches. includeCustomerCred comes from a
        /// CoreSettingsAccess built over this same provider and is read before the credential read
        /// lock is taken. For example, with includeComponentCred false and the API disabled, null
        /// comes back without touching the dictionary. With includeComponentCred true and the API
        /// disabled, a customer entry under that name still yields null.
        /// </summary>
        public ApiConsumerSettingsSerializable GetCustomerAndComponentCredentialsByUsername(string apiUserName, bool includeComponentCred)
        {
            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                bool includeCustomerCred = new CoreSettingsAccess(this).GetApiEnabled();

                if (!(includeComponentCred || includeCustomerCred))
                {
                    return null;
                }

                return WithReadLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        ApiConsumerSettingsSerializable apiConsumerSettings;
                        if (_apiCredentials_customerAndComponent.TryGetValue(apiUserName, out apiConsumerSettings)
                            && ((includeComponentCred && apiConsumerSettings.Type == CredentialsType.ComponentCredentials)
                                || (includeCustomerCred && apiConsumerSettings.Type == CredentialsType.CustomerCredentials)))
                        {
                            return useCopy ? apiConsumerSettings.DeepClone() : apiConsumerSettings;
                        }

                        return null;
                    });
            }
            // With the cache off, includeCustomerCred is not computed here; only
            // includeComponentCred is passed on.
            return _underlyingStorage.GetCustomerAndComponentCredentialsByUsername(apiUserName, includeComponentCred);

        }


        /// <summary>
        /// Same lookup as GetComponentCredentials but for CustomerCredentials, including the
        /// uncaught not-found exception on a miss.
        /// </summary>
        public ApiConsumerSettingsSerializable GetCustomerCredentials(string apiUserName)
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                return WithReadLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        ApiConsumerSettingsSerializable apiConsumerSettings;
                        if (_apiCredentials_customerAndComponent.TryGetValue(apiUserName, out apiConsumerSettings)
                            && apiConsumerSettings.Type == CredentialsType.CustomerCredentials)
                        {
                            return useCopy ? apiConsumerSettings.DeepClone() : apiConsumerSettings;
                        }

                        throw WelvaliaItemNotFoundException.Create("ApiConsumer - CustomerCredentials",
                            apiUserName);

                    });
            }
            return _underlyingStorage.GetCustomerCredentials(apiUserName);
        }

        /// <summary>
        /// Needs no type check, since the web admin dictionary only receives WebAdminCredentials.
        /// </summary>
        public ApiConsumerSettingsSerializable GetWebAdminCredentials(string apiUserName)
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                return WithReadLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        ApiConsumerSettingsSerializable apiConsumerSettings;
                        if (_apiCredentials_webconsole.TryGetValue(apiUserName, out apiConsumerSettings))
                        {
                            return useCopy ? apiConsumerSettings.DeepClone() : apiConsumerSettings;
                        }

                        throw WelvaliaItemNotFoundException.Create("ApiConsumer - WebAdminCredentials",
                            apiUserName);

                    });
            }
            return _underlyingStorage.GetWebAdminCredentials(apiUserName);
        }

        /// <summary>
        /// Writes to storage first, then replaces the cached entry with the passed object. The
        /// username must already be cached, and for customer and component consumers the cached
        /// type must equal the new type. For example, updating username x as CustomerCredentials
        /// while x is cached as ComponentCredentials updates storage, fails the type check and
        /// turns the credential cache off.
        /// </summary>
        public void UpdateApiConsumer(ApiConsumerSettingsSerializable apiConsumerSettingsSerializable)
        {

            if (!_forceUseUnderlyingStorageApiCredentials)
            {
                bool unloadCache = false;

                WithWriteLock(
                    _rwLockApiCredentials,
                    () =>
                    {
                        _underlyingStorage.UpdateApiConsumer(apiConsumerSettingsSerializable);

                        try
                        {
                            if (apiConsumerSettingsSerializable.Type == CredentialsType.CustomerCredentials || apiConsumerSettingsSerializable.Type == CredentialsType.ComponentCredentials)
                            {
                                ApiConsumerSettingsSerializable apiConsumerSettings;
                                if (!_apiCredentials_customerAndComponent.TryGetValue(apiConsumerSettingsSerializable.ApiUsername, out apiConsumerSettings))
                                {
                                    throw WelvaliaItemNotFoundException.Create("ApiConsumer",
                                        apiConsumerSettingsSerializable.ApiUsername);
                                }
                                if (apiConsumerSettings.Type != apiConsumerSettingsSerializable.Type)
                                {
                                    throw WelvaliaItemNotFoundException.Create("ApiConsumer", apiConsumerSettingsSerializable.ApiUsername);
                                }
                                // The indexer replaces the existing entry. The cache now holds the
                                // caller's own instance, so later changes the caller makes to it
                                // show up in reads.
                                _apiCredentials_customerAndComponent[apiConsumerSettingsSerializable.ApiUsername] = apiConsumerSettingsSerializable;
                            }
                            else if (apiConsumerSettingsSerializable.Type == CredentialsType.WebAdminCredentials)
                            {
                                ApiConsumerSettingsSerializable apiConsumerSettings;
                                if (!_apiCredentials_webconsole.TryGetValue(apiConsumerSettingsSerializable.ApiUsername, out apiConsumerSettings))
                                {
                                    throw WelvaliaItemNotFoundException.Create("ApiConsumer",
                                        apiConsumerSettingsSerializable.ApiUsername);
                                }
                                _apiCredentials_webconsole[apiConsumerSettingsSerializable.ApiUsername] =
                                    apiConsumerSettingsSerializable;
                            }
                            else
                            {
                                throw new Exception("Unhandled type");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex,
                                "Error occured, turning off cache, " + GetCaller("UpdateApiConsumer") + ".");
                            unloadCache = true;
                        }
                    });

                if (unloadCache)
                {
                    UnloadCacheApiCredentials();
                }
            }
            else
            {
                _underlyingStorage.UpdateApiConsumer(apiConsumerSettingsSerializable);
            }
        }

        /// <summary>
        /// Not cached; always answered by storage.
        /// </summary>
        public string FindByMachineName(string componentId, string componentType)
        {
            return _underlyingStorage.FindByMachineName(componentId, componentType);
        }

        /// <summary>
        /// Returns the settings of one scope, built from a scan of the whole list. string.Equals is
        /// ordinal and case-sensitive, so scope "A" does not match "a".
        /// </summary>
        public IReadOnlyDictionary<string, string> GetAllCoreSettings(string scope)
        {


            if (!_forceUseUnderlyingStorageCoreSettings)
            {
                var result = new Dictionary<string, string>();
                try
                {
                    return WithReadLock(_rwLockCoreSettings,
                        () =>
                        {
                            var list = _coreSettingsList;
                            // The scan runs while the read lock is held, so no writer can change
                            // the list mid-scan.
                            foreach (DbCoreSettingsEntry setting in list.Where(s => s.Scope.Equals(scope)))
                            {

                                if (useCopy)
                                {
                                    result.Add(setting.Key.DeepClone(), setting.Value.DeepClone());
                                }
                                else
                                {
                                    // Dictionary.Add throws if the same key appears twice in the
                                    // scope. That lands in the catch below, turns the
                                    // core-settings cache off, and the call falls back to storage.
                                    result.Add(setting.Key, setting.Value);
                                }
                            }
                            return result;
                        });

                }
                catch (Exception ex)
                {
                    Logger.Error(ex,
                        "Error occured, turning off cache, " + GetCaller("GetAllCoreSettings") + ".");
                    UnloadCacheCoreSettings();
                }


            }

            // Also reached after the catch, so the caller still gets a result from storage.
            return _underlyingStorage.GetAllCoreSettings(scope);
        }

        /// <summary>
        /// Groups the list by scope into nested dictionaries, so scopes with no entries never
        /// appear. A key repeated within a scope makes ToDictionary throw, which turns the cache
        /// off and falls back to storage.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> GetAllCoreSettings()
        {


            if (!_forceUseUnderlyingStorageCoreSettings)
            {
                try
                {
                    return WithReadLock(_rwLockCoreSettings,
                        () =>
                        {
                            return useCopy
                        ? _coreSettingsList.GroupBy(g => g.Scope)
                        .ToDictionary(x => x.Key.DeepClone(), y => (IReadOnlyDictionary<string, string>)y.ToDictionary(z => z.Key.DeepClone(), b => b.Value.DeepClone()))
                        : _coreSettingsList.GroupBy(g => g.Scope)
                        .ToDictionary(x => x.Key, y => (IReadOnlyDictionary<string, string>)y.ToDictionary(z => z.Key, b => b.Value));
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex,
                        "Error occured, turning off cache, " + GetCaller("GetAllCoreSettings") + ".");
                    UnloadCacheCoreSettings();
                }
            }

            return _underlyingStorage.GetAllCoreSettings();
        }

        /// <summary>
        /// Caches each component for ten seconds under "GetComponent-" + componentId + "-" +
        /// componentType, so id c1 and type t give GetComponent-c1-t. A null result from storage is
        /// not cached, so every lookup of a component storage does not return goes to storage. The
        /// catch covers both the cache read and the first storage call. A storage failure there is
        /// followed by one more storage call, whose exception is not caught.
        /// </summary>
        public T GetComponent<T>(string componentId, string componentType)
        {
            try
            {
                T cached = (T)_cache.Get("GetComponent-" + componentId + "-" + componentType);

                if (cached != null)
                {
                    Logger.Trace("Using cached");
                    // With useCopy false, the cached object itself is returned, so callers share
                    // one instance for up to ten seconds.
                    return useCopy ? cached.DeepClone() : cached;
                }
                else
                {
                    T component = _underlyingStorage.GetComponent<T>(componentId,
                   componentType);

                    if (component != null)
                    {
                        // The ten-second absolute expiry, taken from the local clock, bounds how
                        // long a change made through another path stays unseen here. SetComponent
                        // and RemoveComponent evict the entry at once.
                        _cache.Set("GetComponent-" + componentId + "-" + componentType,
                            useCopy ? component.DeepClone() : component, DateTime.Now.AddSeconds(10));
                    }

                    return component;
                }
            }
            catch (Exception ex)
            {

                Logger.Error(ex,
                    "Error occured, " + GetCaller("GetComponent") + ".");
                return _underlyingStorage.GetComponent<T>(componentId,
                componentType);
            }
        }

        /// <summary>
        /// Counts and enumeration bypass the component cache and are always read from storage.
        /// </summary>
        public int GetComponentCount<T>(string componentType)
        {

            return _underlyingStorage.GetComponentCount<T>(componentType);
        }

        public void GetComponents<T>(string componentType, Action<string, T> callback)
        {

            _underlyingStorage.GetComponents(componentType, callback);

        }

        /// <summary>
        /// Forwarded as is; both out values come from storage.
        /// </summary>
        public void GetComponentSettingsToMigrate(string componentType, out bool? enabled, out bool? allowNon2FA)
        {

            _underlyingStorage.GetComponentSettingsToMigrate(componentType, out enabled, out allowNon2FA);

        }

        /// <summary>
        /// Component type settings are not cached; both this read and SetComponentTypeSettings go
        /// to storage.
        /// </summary>
        public ComponentTypeSettingsSerializable GetComponentTypeSettings(string componentType)
        {

            return _underlyingStorage.GetComponentTypeSettings(componentType);
        }

        /// <summary>
        /// Returns the value of the first entry matching both key and scope, or null. A key absent
        /// from the list returns null without asking storage, so the list is treated as complete
        /// while the cache is on.
        /// </summary>
        public string GetCoreSetting(string scope, string key)
        {

            if (!_forceUseUnderlyingStorageCoreSettings)
            {
                try
                {
                    return WithReadLock(_rwLockCoreSettings, () => {

                        // Equals throws if an entry holds a null key or scope. The catch then
                        // turns the cache off, and storage answers.
                        var item = _coreSettingsList.Where(s => s.Key.Equals(key) && s.Scope.Equals(scope)).FirstOrDefault();
                        if (item != null)
                        {
                            return useCopy ? item.Value.DeepClone() : item.Value;
                        }

                        return null;
                    });


                }
                catch (Exception ex)
                {
                    Logger.Error(ex,
                        "Error occured, turning off cache, " + GetCaller("GetCoreSetting") + ".");
                    UnloadCacheCoreSettings();
                }


            }

            return _underlyingStorage.GetCoreSetting(scope, key);
        }

        /// <summary>
        /// Invitations are not cached; these three reads and SetInvitation go straight to storage.
        /// </summary>
        public InvitationSerializable GetInvitation(string name)
        {

            return _underlyingStorage.GetInvitation(name);
        }

        public IReadOnlyList<InvitationSerializable> GetInvitations()
        {

            return _underlyingStorage.GetInvitations();
        }

        public IReadOnlyList<InvitationSerializable> GetInvitationsByCode(string code)
        {

            return _underlyingStorage.GetInvitationsByCode(code);
        }

        /// <summary>
        /// Not cached, like SetOld.
        /// </summary>
        public string GetOld(string scope, string key)
        {

            return _underlyingStorage.GetOld(scope, key);
        }

        /// <summary>
        /// Radius clients are not cached; reads, SetRadiusClient and RemoveRadiusClient all go
        /// straight to storage.
        /// </summary>
        public RadiusClientSettingsSerializable GetRadiusClient(string clientId, string serverId)
        {

            return _underlyingStorage.GetRadiusClient(clientId, serverId);
        }

        public IReadOnlyList<RadiusClientSettingsSerializable> GetRadiusClientList(string serverId)
        {

            return _underlyingStorage.GetRadiusClientList(serverId);
        }

        /// <summary>
        /// Evicts the cached component before the storage removal, so a later GetComponent does not
        /// serve the removed component from the cache. Errors from the eviction are ignored, so
        /// they never block the storage call.
        /// </summary>
        public bool RemoveComponent(string componentId, string componentType)
        {

            try
            {
                _cache.Remove("GetComponent-" + componentId + "-" + componentType);
            }
            catch
            {
            }

            return _underlyingStorage.RemoveComponent(componentId, componentType);
        }

        public void RemoveRadiusClient(string clientId, string serverId)
        {

            _underlyingStorage.RemoveRadiusClient(clientId, serverId);
        }

        /// <summary>
        /// Removes the scope from storage first, then drops every cached entry of that scope. A
        /// storage exception falls outside the try and does not turn the cache off.
        /// </summary>
        public void RemoveScope(string scope)
        {


            if (!_forceUseUnderlyingStorageCoreSettings)
            {

                bool unloadCache = false;

                WithWriteLock(
                    _rwLockCoreSettings,
                    () =>
                    {
                        _underlyingStorage.RemoveScope(scope);

                        try
                        {
                            // RemoveAll uses the same ordinal comparison as the reads, so only
                            // entries whose scope matches exactly are dropped.
                            _coreSettingsList.RemoveAll(s => s.Scope.Equals(scope));
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex,
                                "Error occured, turning off cache, " + GetCaller("RemoveScope") + ".");
                            unloadCache = true;
                        }
                    });

                if (unloadCache)
                {
                    UnloadCacheCoreSettings();
                }
            }
            else
            {
                _underlyingStorage.RemoveScope(scope);
            }
        }

        /// <summary>
        /// Evicts the cached component before writing, so the next GetComponent reads the new data
        /// from storage and caches it again.
        /// </summary>
        public void SetComponent(string componentId, string componentType, object data)
        {

            try
            {
                _cache.Remove("GetComponent-" + componentId + "-" + componentType);
            }
            catch
            {
            }

            _underlyingStorage.SetComponent(componentId, componentType, data);
        }

        public void SetComponentTypeSettings(string componentType, ComponentTypeSettingsSerializable data)
        {

            _underlyingStorage.SetComponentTypeSettings(componentType, data);
        }

        /// <summary>
        /// Writes to storage first, then upserts into the list: the first entry with this scope and
        /// key gets its value replaced, or else a new entry is appended. For example, setting s/k
        /// to 1 and then to 2 leaves one entry s/k with value 2.
        /// </summary>
        public void SetCoreSetting(string scope, string key, string value)
        {


            if (!_forceUseUnderlyingStorageCoreSettings)
            {

                bool unloadCache = false;


                WithWriteLock(
                    _rwLockCoreSettings,
                    () =>
                    {
                        // If storage throws here, the lambda ends before the list is touched, so
                        // the cache changes only after the store accepts the value.
                        _underlyingStorage.SetCoreSetting(scope, key, value);

                        try
                        {
                            var item =
                                _coreSettingsList.Where(s => s.Scope.Equals(scope) && s.Key.Equals(key)).FirstOrDefault();

                            if (item == null)
                            {
                                _coreSettingsList.Add(new DbCoreSettingsEntry { Scope = scope, Key = key, Value = value });
                            }
                            else
                            {
                                item.Value = value;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex,
                                "Error occured, turning off cache, " + GetCaller("SetCoreSetting") + ".");
                            unloadCache = true;
                        }
                    });

                if (unloadCache)
                {
                    UnloadCacheCoreSettings();
                }
            }
            else
            {
                _underlyingStorage.SetCoreSetting(scope, key, value);
            }
        }

        public void SetInvitation(InvitationSerializable data)
        {

            _underlyingStorage.SetInvitation(data);
        }

        /// <summary>
        /// Old values are not cached; this and GetOld both use storage.
        /// </summary>
        public void SetOld(string scope, string key, string value)
        {

            _underlyingStorage.SetOld(scope, key, value);
        }

        /// <summary>
        /// Forwarded to storage with no cache involvement.
        /// </summary>
        public void SetRadiusClient(string clientId, string serverId, RadiusClientSettingsSerializable data)
        {

            _underlyingStorage.SetRadiusClient(clientId, serverId, data);
        }

        #region Identity provider configuration

        /// <summary>
        /// Identity provider configurations are not cached; all four methods in this region forward
        /// to storage.
        /// </summary>
        public IdentityProviderConfigurationSerializable GetIdentityProviderConfiguration(string configurationId, string serverId)
        {
            return _underlyingStorage.GetIdentityProviderConfiguration(configurationId, serverId);
        }

        public void SetIdentityProviderConfiguration(string configurationId, string serverId, IdentityProviderConfigurationSerializable data)
        {
            _underlyingStorage.SetIdentityProviderConfiguration(configurationId, serverId, data);
        }

        public void RemoveIdentityProviderConfiguration(string configurationId, string serverId)
        {
            _underlyingStorage.RemoveIdentityProviderConfiguration(configurationId, serverId);
        }
        
        public IReadOnlyList<IdentityProviderConfigurationSerializable> GetIdentityProviderConfigurationList(string serverId)
        {
            return _underlyingStorage.GetIdentityProviderConfigurationList(serverId);
        }

        #endregion
    }
}
