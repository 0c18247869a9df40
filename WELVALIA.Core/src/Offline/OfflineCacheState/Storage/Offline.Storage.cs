/*
 * Stores OcsData per realm, user name, computer key and component type, with the same shape as the
 * Mrk storage: per-user deletion and bulk loading for known components.
 */
using WELVALIA.Core.Storage;
using WELVALIA.Utilities.Realms;
using System.Collections.Generic;
using System.Data.Entity;

namespace WELVALIA.Core.Offline.OfflineCacheState.Storage
{
    public interface IOcsStorage
    {
        OcsData LoadOcs(RealmKey realm, string userName, string computerKey, string componentType);
        void SaveOcs(RealmKey realm, string userName, string computerKey, string componentType, OcsData ocsData);
        void DeleteUser(RealmKey realm, string userName);
        List<OcsCompleteObject> LoadAllOcss(List<string> knownComponents);
    }
}
