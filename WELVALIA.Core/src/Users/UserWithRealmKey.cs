/*
 * Pairs a user name with the RealmKey of its realm, and both can be set.
 */
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.Users
{
    public class UserWithRealmKey
    {
        public string Name { get; set; }
        public RealmKey Realm { get; set; }
    }
}
