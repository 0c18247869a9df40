/*
 * Converts between stored Realm objects and the user-facing realm DTOs, and decides whether a
 * received realm maps to a domain whose ID can be confirmed. ToUserRealm and FromUserRealm are
 * plain extension mappers, while ToTrustedDomainOrNull consults realm storage and a live domain-ID
 * lookup.
 */
using System;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Realms
{
    public static class CoreRealmUtils
    {
        #region Private fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Public methods
        
        /// <summary>
        /// Copies key, name, category and organizational units; FullName adds the name suffix
        /// unless the suffix is 1.
        /// </summary>
        public static UserRealm_WithInfo ToUserRealm(this Realm realm)
        {
            return new UserRealm_WithInfo
            {
                Type = realm.Key.Type,
                Id = realm.Key.Id,
                Name = realm.Name,
                FullName = ConstructFullName(realm.Name, realm.NameSuffix),
                Category = realm.Category,
                OrganizationalUnits = realm.OrganizationalUnits
            };
        }

        /// <summary>
        /// Only key, name and category are set; the key comes from RealmUtils.ExtractRealmKey, and
        /// NameSuffix and organizational units are not set here.
        /// </summary>
        public static Realm FromUserRealm(this UserRealm_WithRegParams realm)
        {
            return new Realm
            {
                Key = RealmUtils.ExtractRealmKey(realm),
                Name = realm.Name,
                Category = realm.Category
            };
        }

        /// <summary>
        /// Returns the realm name only when the category is "ad_ldap" and the domain ID looked up
        /// by that name equals the realm's ID, otherwise null; a key absent from storage throws
        /// instead.
        /// </summary>
        public static string ToTrustedDomainOrNull(UserRealm_WithRegParams realm, IRealmStorage realmStorage)
        {
            var receivedRealmKey = RealmUtils.ExtractRealmKey(realm);
            var storedRealm = realmStorage.LoadRealm(receivedRealmKey, false);
            if (storedRealm == null)
            {
                Logger.Error(@"Realm not found: {0}", receivedRealmKey);
                throw WelvaliaRealmNotFoundException.Construct(receivedRealmKey.ToString());
            }
            Logger.Trace(@"Stored realm: {0}", storedRealm.Key);

            string realmName = null;
            string receivedId = null;

            // The stored realm is checked first, so its name and ID win over the received ones
            // whenever both are "ad_ldap".
            if (storedRealm.Category == "ad_ldap")
            {
                Logger.Trace(@"Stored realm category is supported: {0}", storedRealm.Category);
                realmName = storedRealm.Name;
                receivedId = storedRealm.Key.Id;
            }
            else if (realm.Category == "ad_ldap")
            {
                Logger.Trace(@"Received realm category is supported: {0}", realm.Category);
                realmName = realm.Name;
                receivedId = realm.Id;
            }
            else
            {
                Logger.Trace(@"Stored realm category is not supported: {0}", storedRealm.Category);
            }

            if (realmName == null) return null;

            try
            {
                var foundId = RealmDataGetting.GetDomainId(realmName);
                // Plain string equality, so the IDs must match exactly, including case and format.
                if (foundId == receivedId)
                {
                    Logger.Trace($"Domain ID matches: {receivedId}");
                    return realmName;
                }

                Logger.Trace($"Domain ID does not match (received={receivedId}, found={foundId})");
                return null;
            }
            catch (Exception e)
            {
                // Any lookup failure is reported as no match rather than propagated.
                Logger.Trace(e, @"Unable to check domain ID");
                return null;
            }
        }

        #endregion

        #region Private methods

        private static string ConstructFullName(string name, int nameSuffix)
        {
            // Suffix 1 yields the bare name; for example, "Sales" with suffix 2 becomes "Sales
            // (2)".
            if (nameSuffix == 1) return name;
            return $"{name} ({nameSuffix})";
        }

        #endregion
    }
}
