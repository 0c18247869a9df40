/*
 * Persists realms by key, optionally with organizational units, and keeps sync options and the
 * last sync time for each realm. Deletion returns a bool, and ownership can be queried.
 */
using System.Collections.Generic;
using WELVALIA.Utilities.Realms;
using System;
using WELVALIA.Core.Storage;

namespace WELVALIA.Core.Realms.Storage
{
    public interface IRealmStorage
    {
        IEnumerable<Realm> GetRealms(bool withOrganizationalUnits);
        Realm LoadRealm(RealmKey key, bool withOrganizationalUnits);
        void SaveRealm(Realm realm);
        bool DeleteRealm(RealmKey key);

        bool RealmIsOwned(RealmKey key);
        RealmSyncOptions GetSyncOptions(RealmKey key);
        void SetSyncOptions(RealmKey key, RealmSyncOptions syncOptions);
        void SetLastSync(RealmKey key, DateTime lastSync);
    }
}
