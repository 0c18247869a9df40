using System;
using System.Security.Authentication;
using System.Linq;
using System.Collections.Generic;
using WELVALIA.Core.Users.Security;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;
using WELVALIA.Utilities.Realms;
using System.DirectoryServices;
using WELVALIA.Utilities.Collections;
using NLog;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Core.Users;

namespace WELVALIA.Core.Users {
    /// <summary>
    /// Stores data from AD as well as custom users, as if they were one large storage (GUIDs must be distinctive).
    /// </summary>
    public class AdUserStorageMerged : IUserStorage {
        /// <summary>
        /// Users of the integrated domain realm belong to the directory storage; every other realm
        /// goes to the custom storage.
        /// </summary>
        private IUserStorage Storage_adUsers;
        private IUserStorage Storage_customUsers;
        private IEnumerable<IUserStorage> Storages;

        public AdUserStorageMerged( IUserStorage storage_adUsers, IUserStorage storage_customUsers ) {
            Storage_adUsers = storage_adUsers;
            Storage_customUsers = storage_customUsers;
            // Lookups try the directory storage first, then the custom storage; the order decides
            // which user wins if both hold a match.
            Storages = (new List<IUserStorage>() { storage_adUsers, storage_customUsers });
        }
        private IUserStorage GetStorageForRealm( RealmKey realm ) {
            // The realm is compared with == on RealmKey, so the outcome depends on how RealmKey
            // defines equality.
            if( realm == RealmUtils.GetIntegratedDomainRealmKey() ) {
                return Storage_adUsers;
            } else {
                return Storage_customUsers;
            }
        }

        #region IUserStorage

        /// <summary>
        /// Reads a user from the storage. Returns None if the user was not found.
        /// </summary>
        public Option<WELVALIAUser> GetUser( RealmKey realm, string username ) {
            foreach( var storage in Storages ) {
                var user = storage.GetUser( realm, username );
                if( user.HasValue ) {
                    return user;
                }
            }
            return new None<WELVALIAUser>();
        }

        /// <summary>
        /// Given the preferably-opaque GUID reference the user in the storage.
        /// Returns Option of the user or None if it does not exist.
        /// </summary>
        public Option<WELVALIAUser> GetUserByGuid( string userGuid ) {
            foreach( var storage in Storages ) {
                var user = storage.GetUserByGuid( userGuid );
                if( user.HasValue ) {
                    return user;
                }
            }
            return new None<WELVALIAUser>();
        }

        /// <summary>
        /// Writes <paramref name="user"/> into the storage.
        /// </summary>
        public void SaveUser( WELVALIAUser user, bool canCreateUser = false ) {
            GetStorageForRealm(user.Realm).SaveUser( user, canCreateUser );
        }

        public void InvalidateCached( RealmKey realm, string username ) {
            GetStorageForRealm(realm).InvalidateCached( realm, username );
        }

        /// <summary>
        /// Loads each username from the storage and executes <paramref name="action"/> on it.
        /// </summary>
        /// <param name="tryOptimizeOutUnused">Set this to false if action depends on the GUID, Sync* values or DN</param>
        /// <param name="realmOrNull">If not <code>null</code>, only users from this realm will be examined.</param>
        public void WithUsers( bool tryOptimizeOutUnused, Action<WELVALIAUser> action, RealmKey realmOrNull, string structurePath = null ) {
            // The action runs over the directory users first, then the custom users; the realm
            // filter is handed to both storages.
            foreach( var storage in Storages ) {
                storage.WithUsers( tryOptimizeOutUnused, action, realmOrNull, structurePath );
            }
        }
        
        public List<SimpleUser> GetSimpleUserList( bool orderByGuid ) {
            List<SimpleUser> toret = new List<SimpleUser>();
            foreach( IUserStorage storage in Storages ) {
                // Each storage is asked unordered; when requested, sorting is done once over the
                // merged list.
                List<SimpleUser> list = storage.GetSimpleUserList( false );
                toret.AddRange( list );
            }
            if( orderByGuid ) { return toret.OrderBy( u => u.Guid ).ToList(); }
            else { return toret; }
        }

        public void Shutdown() {
            foreach( var storage in Storages ) {
                storage.Shutdown();
            }
        }

        /// <summary>
        /// Sums the counts of both storages for the same realm, so a storage that does not hold
        /// that realm is expected to add zero.
        /// </summary>
        public int CountUsers( RealmKey realm ) {
            int toret = 0;
            foreach( var storage in Storages ) {
                toret += storage.CountUsers(realm);
            }
            return toret;
        }

        public void CreateUser(
            RealmKey realm,
            string username,
            string phone,
            string email,
            string displayname,
            string distinguishedName,
            string syncPhone,
            string syncEmail,
            string syncDisplayname ) {
            GetStorageForRealm(realm).CreateUser(realm, username, phone, email, displayname, distinguishedName, syncPhone, syncEmail, syncDisplayname);
        }

        public void CreateUser(
            RealmKey realm,
            string username, 
            string phone, 
            string email, 
            string displayname, 
            string distinguishedName,
            string syncPhone,
            string syncEmail,
            string syncDisplayname,
            EnabledCredentials enabledCredentials) {
            GetStorageForRealm(realm).CreateUser( realm, username, phone, email,
                displayname, distinguishedName, syncPhone, syncEmail, syncDisplayname, enabledCredentials );
        }
        public void DeleteUser( RealmKey realm, string username ) {
            GetStorageForRealm(realm).DeleteUser( realm, username );
        }

        public bool OwnsUsers(RealmKey realm) {
            return GetStorageForRealm(realm).OwnsUsers(realm);
        }
        #endregion // IUserStorage
    }
}
