/*
 * Wraps another IUserStorage with an in-memory copy of every user, loaded in the constructor and
 * keyed both by realm plus upper-cased username and by AD Guid. Reads are answered from the
 * dictionaries under a read lock. Writes go to the underlying storage first and then update both
 * dictionaries while both write locks are held. Any exception in the cache handling calls
 * UnloadCache, which sets _forceUseUnderlyingStorage and drops the dictionaries. From then on
 * every method passes straight through, because nothing in this class clears the flag. The locks
 * are static and so shared by all instances, while the dictionaries belong to each instance.
 */
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using WELVALIA.Core.Users.Security;
using WELVALIA.Utilities.Network;
using NLog;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Translations;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Users.Auditing;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Users.Json;

namespace WELVALIA.Core.Users
{

    /// <summary>
    /// 
    /// There is a potential risk of recursion when setting IsValid=false 
    /// (if there is something inside the used storage component that
    /// tries to call the filled-in collection). Exceptions in the filling
    /// method (WithUsers or WithGroups) are still expected to not
    /// go through this layer (so they don't trigger it).
    /// 
    /// Also, even though it depends on the handling within the storage component,
    /// there seems to be a potential for deadlocks.
    /// </summary>
    public class PermanentCachingUserStorage : PermanentCachingBase, IUserStorage
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Volatile so that a Shutdown call from another thread is seen by the WithUsers loop,
        /// which checks it before each user.
        /// </summary>
        private volatile bool _shutdownRequested;

        private readonly IUserStorage _underlyingStorage;
        private readonly ISettingsProvider _settingsProvider;

        /// <summary>
        /// Both maps point at the same WELVALIAUser instances. UnloadCache sets them to null, so
        /// code must check _forceUseUnderlyingStorage before touching them.
        /// </summary>
        private Dictionary<string, WELVALIAUser> _usersByRealmUserName = new Dictionary<string, WELVALIAUser>();
        private Dictionary<string, WELVALIAUser> _usersByGuid = new Dictionary<string, WELVALIAUser>();

        /// <summary>
        /// Loading is eager. A failure here does not throw but switches the instance to
        /// pass-through mode.
        /// </summary>
        public PermanentCachingUserStorage(IUserStorage underlyingStorage, ISettingsProvider settingsProvider)
        {
            _underlyingStorage = underlyingStorage;
            _settingsProvider = settingsProvider;

            LoadUsers();
        }

        /// <summary>
        /// Write paths take both locks through WithWriteLock, while read paths take just one
        /// through WithReadLock.
        /// </summary>
        static readonly ReaderWriterLockSlim _rwLockUsersByGuid = new ReaderWriterLockSlim();
        static readonly ReaderWriterLockSlim _rwLockUsersByRealm = new ReaderWriterLockSlim();

        /// <summary>
        /// Takes both write locks so that no reader sees the flag unset while the maps are null.
        /// The flag is set first so that the checks inside other locked blocks pass through.
        /// Callers invoke this only after their own WithWriteLock has returned, since it acquires
        /// the same locks.
        /// </summary>
        private void UnloadCache()
        {
            WithWriteLock(_rwLockUsersByGuid, _rwLockUsersByRealm, () =>
            {
                _forceUseUnderlyingStorage = true;
                _usersByRealmUserName = null;
                _usersByGuid = null;
            });

            Logger.Error("Error occured in PermanentCachingStorage, using DB connection only (UserStorage)");
        }

        private string GetUserKey(WELVALIAUser user)
        {
            // For example, realm text "R1" and username "alice" give "R1/ALICE". The username part
            // is case-insensitive, but the realm text is used exactly as given.
            return user.Realm.Text + "/" + user.AD.Username.ToUpperInvariant();
        }

        private string GetUserKey(RealmKey realm, string username)
        {
            return realm.Text + "/" + username.ToUpperInvariant();
        }

        /// <summary>
        /// Runs the underlying WithUsers for all realms with no structure path while both write
        /// locks are held. A repeated key simply overwrites the earlier entry.
        /// </summary>
        private void LoadUsers()
        {
            try
            {
                WithWriteLock(_rwLockUsersByGuid, _rwLockUsersByRealm, () =>
                {
                    _underlyingStorage.WithUsers(false, user =>
                    {
                        _usersByRealmUserName[GetUserKey(user)] = user;
                        _usersByGuid[user.AD.Guid] = user;
                    }, null, null);
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");

                UnloadCache();
            }
        }

        /// <summary>
        /// A null realm counts every cached user. Otherwise the count uses exact Realm.Text
        /// equality. If the cached path throws, the cache is dropped and the count comes from the
        /// underlying storage instead.
        /// </summary>
        public int CountUsers(RealmKey realm)
        {
            if (!_forceUseUnderlyingStorage)
            {
                try
                {
                    return this.WithReadLock(_rwLockUsersByRealm, () =>
                    {
                        if (realm != null)
                        {
                            return _usersByRealmUserName.Values.Where(u => u.Realm.Text.Equals(realm.Text)).Count();
                        }
                        else
                        {
                            return _usersByRealmUserName.Count;
                        }
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");

                    UnloadCache();
                }
            }

            return this._underlyingStorage.CountUsers(realm);
        }

        public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname)
        {
            // Passes null enabled credentials, leaving the credential choice to
            // DefaultUserConfigCreator.
            CreateUserInternal(realm, username, phone, email, displayname, distinguishedName, syncPhone, syncEmail, syncDisplayname, null);
        }

        public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname, EnabledCredentials enabledCredentials)
        {
            CreateUserInternal(realm, username, phone, email, displayname, distinguishedName, syncPhone, syncEmail, syncDisplayname, enabledCredentials);
        }

        /// <summary>
        /// The user object is built from the default user config before any lock is taken. Under
        /// the lock the flag is checked again, because another thread may have unloaded the cache
        /// in between. The user is saved to the underlying storage with canCreateUser set before
        /// the cache is touched, so a failed save propagates and leaves the cache unchanged. A
        /// failure while inserting into the cache only marks it for unloading, which happens after
        /// the lock is released.
        /// </summary>
        private void CreateUserInternal(RealmKey realm, string username, string phone, string email, string displayname, string distinguished, string syncPhone, string syncEmail, string syncDisplayname, EnabledCredentials enabledCredentials)
        {
            if (this._forceUseUnderlyingStorage)
            {
                this._underlyingStorage.CreateUser(realm, username, phone, email, displayname, distinguished, syncPhone, syncEmail, syncDisplayname, enabledCredentials);
                return;
            }

            var userKey = GetUserKey(realm, username);

            var config = DefaultUserConfigCreator.Create(realm, new CoreSettingsAccess(_settingsProvider).GetDefaultUserConfig(), enabledCredentials);
            var adUser = InMemoryADUserAccount.Create(username, enabled: true, locked: false, syncPhoneNumber: syncPhone, syncEmail: syncEmail, syncDisplayname: syncDisplayname, distinguishedName: distinguished);
            var data = new JsonUserDataStorageObject(config);

            data.ManualPhoneNumber = phone;
            data.ManualEmail = email;
            data.ManualDisplayname = displayname;

            var newUser = CreateWelvaliaUser(realm, data, adUser);

            var unloadCache = false;

            WithWriteLock(_rwLockUsersByGuid, _rwLockUsersByRealm, () =>
            {
                if (_forceUseUnderlyingStorage)
                {
                    this._underlyingStorage.CreateUser(realm, username, phone, email, displayname, distinguished, syncPhone, syncEmail, syncDisplayname, enabledCredentials);
                    return;
                }

                WELVALIAUser cachedUser;
                // This duplicate check runs while the write lock is held.
                if (_usersByRealmUserName.TryGetValue(userKey, out cachedUser))
                {
                    throw new WelvaliaUserInvalidOperationException(string.Format(Translations.T("USER_ALREADY_EXISTS"), username));
                }

                this._underlyingStorage.SaveUser(newUser, canCreateUser: true);
                try
                {
                    _usersByRealmUserName[userKey] = newUser;
                    _usersByGuid[newUser.AD.Guid] = newUser;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                    unloadCache = true;
                }
            });

            if (unloadCache)
            {
                UnloadCache();
            }
        }

        /// <summary>
        /// Maps the stored fields onto a WELVALIAUser. When UnconfirmedData is present, it is
        /// converted by the same method with the same realm and AD account and passed in as the
        /// nested user.
        /// </summary>
        static WELVALIAUser CreateWelvaliaUser(RealmKey realm, JsonUserDataStorageObject data, InMemoryADUserAccount adUser)
        {
            var creds = new Credentials(data.SmsSecurityCredential, data.SoftTokenSecurityCredential, data.HardTokenSecurityCredential, data.MrkSecurityCredential, data.PushSecurityCredential, data.FidoSecurityCredential);
            var enabled = new EnabledCredentials(data.SmsEnabled, data.SoftTokensEnabled, data.HardTokensEnabled, data.SoftTokensPushEnabled, data.FidoEnabled);
            var audit = new Audit(data.LastSuccessfulAuthentication, data.LastFailedAuthentication, data.LifetimeSuccesses, data.LifetimeFailures, data.UnsuccessfulAttempts);
            var twoFactorAuthIsLocked = data.TwoFactorAuthIsLocked;

            var welvaliaUser = new WELVALIAUser(realm, adUser, enabled, creds, audit, twoFactorAuthIsLocked, data.InternalPhoneNumber, data.ProvisionedWithCompleteId,
                data.SelfEnrollmentKey, null, data.UnconfirmedData != null ? CreateWelvaliaUser(realm, data.UnconfirmedData, adUser) : null,
                data.ManualPhoneNumber, data.ManualEmail, data.ManualDisplayname, data.ProfileVersion, data.SoftTokenType,
                data.JwtTokens, data.UsedComponents);

            return welvaliaUser;
        }

        /// <summary>
        /// A user missing from the cache is reported as not found without asking the underlying
        /// storage. The underlying delete runs before the cache removal. If either of the two
        /// Remove calls fails, the exception is caught and the cache is dropped.
        /// </summary>
        public void DeleteUser(RealmKey realm, string username)
        {
            if (_forceUseUnderlyingStorage)
            {
                _underlyingStorage.DeleteUser(realm, username);
                return;
            }

            var userKey = GetUserKey(realm, username);

            var unloadCache = false;

            WithWriteLock(_rwLockUsersByGuid, _rwLockUsersByRealm, () =>
            {
                if (_forceUseUnderlyingStorage)
                {
                    _underlyingStorage.DeleteUser(realm, username);
                    return;
                }

                WELVALIAUser cachedUser;
                if (!_usersByRealmUserName.TryGetValue(userKey, out cachedUser))
                {
                    throw new WelvaliaUserInvalidOperationException(string.Format("User '{0}' was not found", username));
                }

                _underlyingStorage.DeleteUser(realm, username);

                try
                {
                    var userDeleted1 = _usersByRealmUserName.Remove(userKey);
                    var userDeleted2 = _usersByGuid.Remove(cachedUser.AD.Guid);

                    if (!(userDeleted1 && userDeleted2))
                    {
                        throw new Exception("Cache storage action not succesfull");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                    unloadCache = true;
                }
            });

            if (unloadCache)
            {
                UnloadCache();
            }
        }

        /// <summary>
        /// A cache miss returns None and does not fall back to the underlying storage. Only an
        /// exception leads to the underlying lookup. When useCopy is set, the caller gets Copy() of
        /// the cached object.
        /// </summary>
        public Option<WELVALIAUser> GetUser(RealmKey realm, string username)
        {
            if (!_forceUseUnderlyingStorage)
            {
                try
                {
                    var userKey = GetUserKey(realm, username);

                    return this.WithReadLock(_rwLockUsersByGuid, () =>
                    {
                        WELVALIAUser welvaliaUser;
                        this._usersByRealmUserName.TryGetValue(userKey, out welvaliaUser);

                        if (welvaliaUser != null)
                        {
                            return Option.Create(this.useCopy ? welvaliaUser.Copy() : welvaliaUser);
                        }

                        return new None<WELVALIAUser>();
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");

                    UnloadCache();
                }
            }

            return _underlyingStorage.GetUser(realm, username);
        }

        /// <summary>
        /// Behaves like GetUser but looks the user up by AD Guid in the second map.
        /// </summary>
        public Option<WELVALIAUser> GetUserByGuid(string userGuid)
        {
            if (!_forceUseUnderlyingStorage)
            {
                try
                {
                    return this.WithReadLock(_rwLockUsersByGuid, () =>
                    {
                        WELVALIAUser welvaliaUser;
                        this._usersByGuid.TryGetValue(userGuid, out welvaliaUser);

                        if (welvaliaUser != null)
                        {
                            return Option.Create(this.useCopy ? welvaliaUser.Copy() : welvaliaUser);
                        }

                        return new None<WELVALIAUser>();
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");

                    UnloadCache();
                }
            }

            return _underlyingStorage.GetUserByGuid(userGuid);
        }

        /// <summary>
        /// Passes straight through, whatever the cache state, as does OwnsUsers.
        /// </summary>
        public void InvalidateCached(RealmKey realm, string username)
        {
            _underlyingStorage.InvalidateCached(realm, username);
        }

        public bool OwnsUsers(RealmKey realm)
        {
            return _underlyingStorage.OwnsUsers(realm);
        }

        /// <summary>
        /// The cache stores the result of user.Copy() rather than the caller's instance. For a new
        /// key, Add is used on both maps, so a Guid already stored under another name throws and
        /// drops the cache. For an existing key, the Guid entry is replaced under the cached user's
        /// Guid.
        /// </summary>
        public void SaveUser(WELVALIAUser user, bool canCreateUser = false)
        {
            if (!_forceUseUnderlyingStorage)
            {
                user = user.Copy();

                var userKey = GetUserKey(user);

                var unloadCache = false;

                WithWriteLock(_rwLockUsersByGuid, _rwLockUsersByRealm, () =>
                {
                    _underlyingStorage.SaveUser(user, canCreateUser);
                    try
                    {
                        WELVALIAUser cachedUser;
                        if (!_usersByRealmUserName.TryGetValue(userKey, out cachedUser))
                        {
                            _usersByRealmUserName.Add(userKey, user);
                            _usersByGuid.Add(user.AD.Guid, user);
                        }
                        else
                        {
                            _usersByRealmUserName[userKey] = user;
                            _usersByGuid[cachedUser.AD.Guid] = user;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                        unloadCache = true;
                    }
                });

                if (unloadCache)
                {
                    UnloadCache();
                }
            }
            else
            {
                _underlyingStorage.SaveUser(user, canCreateUser);
            }
        }

        /// <summary>
        /// Only sets the flag. The cached WithUsers loop acts on it by throwing before its next
        /// user.
        /// </summary>
        public void Shutdown()
        {
            _shutdownRequested = true;
        }

        /// <summary>
        /// Snapshots the matching users while both write locks are held, then runs action after
        /// those locks are released. Each call runs inside a per-user ObjectsLocking lock. With a
        /// structure path, users whose distinguished name is blank are skipped. The rest match when
        /// their derived path contains the edited path as a substring.
        /// </summary>
        public void WithUsers(bool tryOptimizeOutUnused, Action<WELVALIAUser> action, RealmKey realmOrNull, string structurePath = null)
        {
            if (!_forceUseUnderlyingStorage)
            {
                string editedStructurePath = null;
                var users = new List<WELVALIAUser>();
                var unloadCache = false;

                WithWriteLock(_rwLockUsersByGuid, _rwLockUsersByRealm, () =>
                {
                    try
                    {
                        editedStructurePath = DomainHelper.GetPathWithoutServerName(structurePath);

                        if (realmOrNull != null)
                        {
                            users = _usersByRealmUserName.Values.Where(u => u.Realm.Text.Equals(realmOrNull.Text)).ToList();
                        }
                        else
                        {
                            users = _usersByRealmUserName.Values.ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                        unloadCache = true;
                    }
                });

                if (!unloadCache)
                {
                    foreach (var u in users)
                    {
                        // Actions already run for earlier users stay done. The exception ends the
                        // loop partway through the snapshot.
                        if (_shutdownRequested)
                        {
                            Logger.Trace("Stopping the users task");
                            throw new Exception("Users operation interrupted");
                        }

                        using (ObjectsLocking.LockUser(u.AD.Username.ToUpperInvariant(), u.Realm))
                        {
                            if (editedStructurePath == null)
                            {
                                action(useCopy ? u.Copy() : u);
                                continue;
                            }

                            if (String.IsNullOrWhiteSpace(u.AD.DistinguishedName))
                            {
                                continue;
                            }

                            var path = DomainHelper.GetPathFromDistinguishedName(u.AD.DistinguishedName);

                            if (path != null && path.Contains(editedStructurePath))
                            {
                                action(useCopy ? u.Copy() : u);
                            }
                        }
                    }

                    // Returning here keeps a successful cached pass from also running the
                    // underlying WithUsers below.
                    return;
                }
                else
                {
                    UnloadCache();
                }
            }

            //Continue with normal operation
            this._underlyingStorage.WithUsers(tryOptimizeOutUnused, action, realmOrNull, structurePath);
        }

        /// <summary>
        /// Builds the list through WithUsers across all realms. If the cache is dropped during that
        /// call, WithUsers falls through to the underlying storage and still fills the list.
        /// Ordering by Guid uses the default string comparer.
        /// </summary>
        public List<SimpleUser> GetSimpleUserList(bool orderByGuid)
        {
            if (!_forceUseUnderlyingStorage)
            {
                var usersLite = new List<SimpleUser>();

                WithUsers(false, user =>
                {
                    var sp = new SimpleUser();

                    sp.Realm = user.Realm.Text;
                    sp.Name = user.AD.Username;
                    sp.Guid = user.AD.Guid;

                    usersLite.Add(sp);
                }, null);

                if (orderByGuid)
                {
                    return usersLite.OrderBy(u => u.Guid).ToList();
                }

                return usersLite;
            }

            return this._underlyingStorage.GetSimpleUserList(orderByGuid);
        }
    }
}
