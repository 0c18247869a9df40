/*
 * Builds a user key by serializing the upper-cased user name with the realm type and id into
 * compact JSON, so "alice" and "Alice" in one realm give the same key.
 */
using System;
using WELVALIA.ExternalComponentCommon;
using Newtonsoft.Json;

namespace WELVALIA.IISFilter.Realms
{
    static class UserKeyUtil
    {
        internal static string UserWithRealmToUserKey(UserAndRealm userWithRealm)
        {
            var obj = new
            {
                User = userWithRealm.UserName.ToUpperInvariant(),
                RealmType = userWithRealm.Realm.Type,
                RealmId = userWithRealm.Realm.Id
            };
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }
    }
}
