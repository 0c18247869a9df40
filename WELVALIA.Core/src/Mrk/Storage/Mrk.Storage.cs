/*
 * Stores Mrk data per realm, user name, computer key and component type. It can delete a user's
 * data and can load every entry for a list of known components.
 */
using System.Collections.Generic;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.Mrk.Storage
{
    public interface IMrkStorage
    {
        MrkData LoadMrk(RealmKey realm, string userName, string computerKey, string componentType);
        void SaveMrk(RealmKey realm, string userName, string computerKey, string componentType, MrkData mrkData);
        void DeleteUser(RealmKey realm, string userName);
        List<MrkCompleteObject> LoadAllMrks(List<string> knownComponents);
    }
}
