/*
 * Looks up one user's directory attributes by logical name, for use when a command line is filled
 * in. Each name is first translated through the configured map; a name not in the map is used as
 * given. Realm, user and map are fixed at construction, so an instance serves one user. Every
 * lookup goes to IUserProperties, and a null result is passed back as null.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Utilities.Command;
using NLog;
using WELVALIA.Utilities.Realms;
using WELVALIA.Core.UserProperties;

namespace WELVALIA.Core.Messaging
{
    public class AdAttributesProvider_Default : IAdAttributesProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Dictionary of maps of attribute names, attribute to server attribute...
        /// </summary>
        private Dictionary<string, string> nameMap;

        private IUserProperties userProperties;
        private RealmKey realm;
        private string userName;

        public AdAttributesProvider_Default(Dictionary<string, string> nameMap, IUserProperties userProperties, RealmKey realm, string userName)
        {
            this.nameMap = nameMap;
            this.userProperties = userProperties;
            this.realm = realm;
            this.userName = userName;
        }

        public string GetValueOrNull(string key)
        {
            Logger.Trace("Trying to get AD attribute: {0}", key); //searching
            string serverAttribute;

            // Matching follows the comparer of the dictionary passed in. For example, with a map
            // entry MOBILE → mobile, the key MOBILE queries mobile, while an unmapped key such as
            // mail queries mail unchanged.
            if (nameMap.ContainsKey(key))
            {
                //Mapped => remap
                serverAttribute = nameMap[key];
                Logger.Debug("Attribute mapped: {0} -> {1}", key, serverAttribute); //mapped
            }
            else
            {
                // Not mapped => original
                serverAttribute = key;
                Logger.Debug("Unmapped attribute: {0}", key); //not mapped, trying original attribute
            }
            // There is no fallback: if a mapped name finds nothing, the original key is not tried.
            var value = userProperties.GetValueOrNull(realm, userName, serverAttribute);
            if (value != null)
            {
                Logger.Trace("Found: {0}={1}", serverAttribute, value); //value found
                return value;
            }
            else
            {
                Logger.Trace("Not found: {0}", serverAttribute); //not found
                return null;
            }
        }
    }
}
