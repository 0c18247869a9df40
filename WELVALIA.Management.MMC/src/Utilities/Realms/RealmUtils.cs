/*
 * Converts between UserRealm objects and RealmKey values, and fills in realm defaults before
 * validating. AddRealmDefaults substitutes the integrated realm for null, sets a missing type to
 * "auth", checks it against RealmTypes.All, and then requires a non-empty Type and Id. Each step
 * comes in two overloads, one for UserRealm and one for UserRealm_WithAutoRegParams. Every failure
 * is signalled by throwing System.Exception.
 */
using System.Linq;

using NLog;

using WELVALIA.Constants;
using WELVALIA.Services.Interfaces.DTOs;


namespace WELVALIA.Utilities.Realms
{
    public static class RealmUtils
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        // utils
        public static RealmKey GetIntegratedDomainRealmKey()
        {
            // Copies only Type and Id from the integrated realm into a new key.
            UserRealm_WithAutoRegParams realm = StandardRealms.IntegratedRealm;
            return new RealmKey
            {
                Type = realm.Type,
                Id = realm.Id,
            };
        }

        public static string GetIntegratedDomainName()
        {
            return StandardRealms.IntegratedRealm.Name;
        }

        /// <summary>
        /// Extension method. It throws if Type or Id is null or empty, so a valid RealmKey never
        /// carries empty parts.
        /// </summary>
        public static RealmKey ExtractRealmKey(this UserRealm realm)
        {
            CheckRealm(realm);
            return new RealmKey
            {
                Type = realm.Type,
                Id = realm.Id,
            };
        }

        /// <summary>
        /// Validates the key first, then builds a realm carrying only Type and Id.
        /// </summary>
        public static UserRealm ExtractUserRealm(RealmKey realmKey)
        {
            CheckRealm(realmKey);
            return new UserRealm
            {
                Type = realmKey.Type,
                Id = realmKey.Id,
            };
        }

        /// <summary>
        /// Exact, case-sensitive check, so a Type of "Auth" is rejected.
        /// </summary>
        public static void CheckAuthRealm(UserRealm realm)
        {
            if ( realm.Type != "auth" )
            {
                Logger.Debug("Not auth realm: {0}", realm);
                throw new System.Exception("Invalid realm type (not auth)");
            }
        }

        /// <summary>
        /// The order matters. Null must be replaced before the next steps touch the object, and a
        /// null Type must become "auth" before CheckRealm, which would otherwise reject it. The
        /// type is set on whichever object the first step yields.
        /// </summary>
        public static UserRealm_WithAutoRegParams AddRealmDefaults(UserRealm_WithAutoRegParams realm)
        {
            // if null, get integrated (default) realm
            realm = ConvertDefaultRealm(realm);

            // add possible default realm fields
            AddDefaultRealmType(realm);

            // check validity
            CheckRealm(realm);

            return realm;
        }

        /// <summary>
        /// Same steps for the base realm type; the object passed in has its Type changed in place
        /// when that Type is null.
        /// </summary>
        public static UserRealm AddRealmDefaults(UserRealm realm)
        {
            // if null, get integrated (default) realm
            realm = ConvertDefaultRealm(realm);

            // add possible default realm fields
            AddDefaultRealmType(realm);

            // check validity
            CheckRealm(realm);

            return realm;
        }

        /// <summary>
        /// Copies only Type and Id; IsVerified is false, and Name and Category are null.
        /// </summary>
        public static UserRealm_WithAutoRegParams WithAutoRegParams(UserRealm realm)
        {
            return new UserRealm_WithAutoRegParams
            {
                Type = realm.Type,
                Id = realm.Id,

                IsVerified = false,
                Name = null,
                Category = null,
            };
        }


        /// <summary>
        /// Null is replaced by StandardRealms.IntegratedRealm. A realm that is given is returned as
        /// the same object.
        /// </summary>
        static UserRealm_WithAutoRegParams ConvertDefaultRealm(UserRealm_WithAutoRegParams realm)
        {
            if ( realm == null )
            {
                Logger.Debug("Realm not specified, trying to get integrated realm");

                UserRealm_WithAutoRegParams defaultRealm = StandardRealms.IntegratedRealm;

                Logger.Debug("Realm not specified, using default: {0}", defaultRealm);

                return defaultRealm;
            }
            else
            {
                Logger.Debug("Explicitly specified realm: {0}", realm);
                return realm;
            }
        }

        /// <summary>
        /// Same substitution as the other overload, with the integrated realm returned through the
        /// base type.
        /// </summary>
        static UserRealm ConvertDefaultRealm(UserRealm realm)
        {
            if ( realm == null )
            {
                Logger.Debug("Realm not specified, trying to get integrated realm");

                UserRealm_WithAutoRegParams defaultRealm = StandardRealms.IntegratedRealm;

                Logger.Debug("Realm not specified, using default: {0}", defaultRealm);

                return defaultRealm;
            }
            else
            {
                Logger.Debug("Explicitly specified realm: {0}", realm);
                return realm;
            }
        }

        static void AddDefaultRealmType(UserRealm_WithAutoRegParams realm)
        {
            // optional fields, assumed to be "Auth" if not specified
            if ( realm.Type == null )
            {
                Logger.Debug("Realm type not specified, assuming Auth realm type");
                realm.Type = "auth";
            }

            // Runs after the default is applied, so "auth" must itself be listed in RealmTypes.All
            // for a realm with no type to pass.
            if ( !RealmTypes.All.Contains(realm.Type) )
            {
                Logger.Debug("Invalid realm type: {0}", realm.Type);
                throw new System.Exception("Invalid realm type");
            }
        }

        static void AddDefaultRealmType(UserRealm realm)
        {
            // optional fields, assumed to be "Auth" if not specified
            if ( realm.Type == null )
            {
                Logger.Debug("Realm type not specified, assuming Auth realm type");
                realm.Type = "auth";
            }

            if ( !RealmTypes.All.Contains(realm.Type) )
            {
                Logger.Debug("Invalid realm type: {0}", realm.Type);
                throw new System.Exception("Invalid realm type");
            }
        }

        /// <summary>
        /// Null and empty strings both fail; the message appends the realm's string form for
        /// logging.
        /// </summary>
        static void CheckRealm(UserRealm realm)
        {
            if ( string.IsNullOrEmpty(realm.Type) )
                throw new System.Exception("Invalid realm type: " + realm);

            if ( string.IsNullOrEmpty(realm.Id) )
                throw new System.Exception("Invalid realm id: " + realm);
        }

        static void CheckRealm(RealmKey realmKey)
        {
            if ( string.IsNullOrEmpty(realmKey.Type) )
                throw new System.Exception("Invalid realm type: " + realmKey);

            if ( string.IsNullOrEmpty(realmKey.Id) )
                throw new System.Exception("Invalid realm id: " + realmKey);
        }
    }
}
