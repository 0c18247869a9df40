/*
 * Plain interface, with no WCF attributes, for creating, listing, deleting and configuring user
 * realms and their sync settings.
 */
using System.Collections.Generic;

using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;


namespace WELVALIA.Services.Interfaces.Services
{
    public interface IRealmManagementService {
        /// <summary>
        /// Takes both a category filter and a single realm filter, plus a flag asking for user
        /// counts.
        /// </summary>
        IList<RealmInfo> GetRealms(bool withUserCount, string categoryFilter, UserRealm realmFilter);
        IList<RealmCategoryInfo> GetRealmCategories();
        UserRealm_WithInfo CreateRealm(UserRealm_WithRegParams realm);
        void DeleteRealm(UserRealm realm);
        /// <summary>
        /// Returns an int instead of void, and like GetRealms it takes a category filter.
        /// </summary>
        int DeleteEmptyRealms(string categoryFilter);
        RealmImportUsersResult RealmImportUsers(string fileContents, UserRealm realm, RealmImportOptions options);
        void SetRealmSettings(UserRealm realm, RealmSettings settings);
        /// <summary>
        /// Creating a sync needs only RealmSyncParams, while reading or changing one also names the
        /// realm.
        /// </summary>
        CreateSyncRealmResult CreateRealmSync(RealmSyncParams syncParams);
        GetSyncRealmResult GetRealmSync(UserRealm realm);
        SetSyncRealmResult SetRealmSync(UserRealm realm, RealmSyncParams syncParams);        
    }
}
