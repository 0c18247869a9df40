/*
 * Wraps another user storage and keeps found users in an in-memory cache keyed by realm and
 * upper-cased username. Only GetUser reads from or fills the cache. SaveUser, DeleteUser and
 * InvalidateCached also remove the matching entry, while every other call passes straight through.
 * A lookup that finds no user is not cached, so each such call reaches the underlying storage.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using NLog;
using Newtonsoft.Json;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.Users.AD
{
    /// <summary>
    /// Caches the user for 10 seconds, so we don't try to retrieve data several times within the same web request.
    /// </summary>
    public class CachingAdUserStorage : IUserStorage
    {
        /// <summary>
        /// Each wrapper instance creates its own named MemoryCache, so entries are not shared
        /// between instances.
        /// </summary>
        private readonly ObjectCache _cache;
        private readonly IUserStorage _underlyingStorage;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public CachingAdUserStorage(IUserStorage underlyingStorage)
        {
            _underlyingStorage = underlyingStorage;
            _cache = new MemoryCache("WelvaliaUserStorageCache");
        }

        public Option<WELVALIAUser> GetUser(RealmKey realm, string username)
        {
            // The cache returns null on a miss, and the `as` cast also yields null if the stored
            // object is not a user, so both fall through to the underlying storage.
            var cachedUser = _cache.Get(CreateCacheKey(username, realm)) as WELVALIAUser;
            if (cachedUser != null)
            {
                Logger.Trace("Using cached user for '{0}'.", LogStrings.UserAndRealm(username, realm));
                return new Some<WELVALIAUser>(cachedUser);
            }

            var user = _underlyingStorage.GetUser(realm, username);

            // Empty results are never stored, so only found users are ever served from the cache.
            if (user.HasValue)
            {
                // This is an absolute expiry measured from local time when the entry is set;
                // reading the entry does not extend it.
                _cache.Set(CreateCacheKey(username, realm), user.Value, DateTime.Now.AddSeconds(10));
            }

            return user;
        }

        /// <summary>
        /// Lookups by Guid bypass the cache and do not fill it.
        /// </summary>
        public Option<WELVALIAUser> GetUserByGuid(string userGuid)
        {
            return _underlyingStorage.GetUserByGuid(userGuid);
        }

        public void SaveUser(WELVALIAUser user, bool canCreateUser = false)
        {
            // The entry is removed before the save, so the next GetUser reloads the user from the
            // underlying storage rather than returning the stale copy.
            _cache.Remove(CreateCacheKey(user.AD.Username, user.Realm));

            _underlyingStorage.SaveUser(user, canCreateUser);
        }

        public void InvalidateCached(RealmKey realm, string username)
        {
            // Clears this layer and then forwards the call, so any cache kept by the underlying
            // storage is cleared too.
            _cache.Remove(CreateCacheKey(username, realm));
            _underlyingStorage.InvalidateCached(realm, username);
        }

        public void WithUsers(bool tryOptimizeOutUnused, Action<WELVALIAUser> action, RealmKey realmOrNull, string structurePath = null)
        {
            _underlyingStorage.WithUsers(tryOptimizeOutUnused, action, realmOrNull, structurePath);
        }

        public List<SimpleUser> GetSimpleUserList(bool orderByGuid)
        {
            return _underlyingStorage.GetSimpleUserList(orderByGuid);
        }

        public void Shutdown()
        {
            _underlyingStorage.Shutdown();
        }

        private static string CreateCacheKey(string username, RealmKey realm)
        {
            // Upper-casing the username makes keys case-insensitive; for example "alice" and
            // "Alice" in the same realm both serialize to the name "ALICE" and share one entry,
            // while the realm keeps users of different realms apart.
            return JsonConvert.SerializeObject(new { name = username.ToUpperInvariant(), realm });
        }


        public int CountUsers(RealmKey realm)
        {
            return _underlyingStorage.CountUsers(realm);
        }

        public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname)
        {
            _underlyingStorage.CreateUser(realm, username, phone, email, displayname, distinguishedName, syncPhone, syncEmail, syncDisplayname);
        }

        public void DeleteUser(RealmKey realm, string username)
        {
            _underlyingStorage.DeleteUser(realm, username);
            // The entry is removed after the delete, so a GetUser made before the delete finishes
            // may still briefly see the old cached user.
            _cache.Remove(CreateCacheKey(username, realm));
        }

        public bool OwnsUsers(
            RealmKey realm)
        {
            return _underlyingStorage.OwnsUsers(realm);
        }

        public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname, Security.EnabledCredentials enabledCredentials)
        {
            _underlyingStorage.CreateUser(realm, username, phone, email, displayname, distinguishedName, syncPhone, syncEmail, syncDisplayname, enabledCredentials);
        }
    }
}
