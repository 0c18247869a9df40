/*
 * Persists OcsData as JSON rows in the Ocss database context. Each row is keyed by realm text,
 * upper-cased user name, computer key (stored in the ComponentId column) and component type.
 * LoadOcs and SaveOcs both find the single matching row through FindItem: SaveOcs inserts the row
 * or overwrites its Details, and LoadOcs deserializes it. DeleteUser removes a user's rows, and
 * LoadAllOcss returns every row deserialized. Each operation opens and disposes its own context,
 * asking for read or write access to suit the operation.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Storage;
using WELVALIA.Utilities.Realms;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Offline.OfflineCacheState.Storage
{
    public class DatabaseOcsStorage : IOcsStorage
    {
        private IStorageWrapper _storageWrapper;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public DatabaseOcsStorage(IStorageWrapper storageWrapper)
        {
            _storageWrapper = storageWrapper;
            Logger.Debug($"DatabaseOcsStorage instantiated");
        }

        /// <summary>
        /// Returns null without querying when computerKey is null or empty, and also returns null
        /// when no row matches. Otherwise it returns the row's Details deserialized from JSON.
        /// </summary>
        public OcsData LoadOcs(RealmKey realm, string userName, string computerKey, string componentType)
        {
            OcsData ocsData = null;
            var realmText = realm.Text;
            // Upper-cased to match the form SaveOcs writes, so a lookup with "alice" finds a row
            // saved under "Alice".
            var userNameUpper = userName.ToUpperInvariant();

            DbOcsEntry res = null;

            if (!string.IsNullOrEmpty(computerKey))
            {
                using (var db = _storageWrapper.GetDbContext(ContextForEntity.Ocss, StorageAccessType.Read))
                {
                    res = FindItem(realmText, userNameUpper, computerKey, componentType, db);
                }

                // FindItem has already materialized the row, so deserialization can run after the
                // context is disposed.
                if (res != null)
                {
                    ocsData =  JsonConvert.DeserializeObject<OcsData>(res.Details);
                    return ocsData;
                }
            }

            return null;
        }

        /// <summary>
        /// Upserts a row. When FindItem finds nothing, a new row is added with all four key parts.
        /// Otherwise only Details is replaced, so the key columns keep their stored values.
        /// </summary>
        public void SaveOcs(RealmKey realm, string userName, string computerKey, string componentType, OcsData ocsData)
        {
            var realmText = realm.Text;
            var userNameUpper = userName.ToUpperInvariant();

            var json = JsonConvert.SerializeObject(ocsData);

			using (var db = _storageWrapper.GetDbContext(ContextForEntity.Ocss, StorageAccessType.Write))
			{
				var res = FindItem(realmText, userNameUpper, computerKey, componentType, db);

				if (res == null)
				{
					db.Ocss.Add(new DbOcsEntry
					{
						UserRealm = realmText,
						UserName = userNameUpper,
						ComponentId = computerKey,
						ComponentType = componentType,
						Details = json
					});
				}
				else
				{
					res.Details = json;
				}

				// A single SaveChanges commits either the insert or the update.
				db.SaveChanges();
			}
        }
        /// <summary>
        /// Removes every row for this realm and upper-cased user name, across all computer keys and
        /// component types, and commits the removal in one SaveChanges.
        /// </summary>
        public void DeleteUser(RealmKey realm, string userName)
        {
            var realmText = realm.Text;
            var name = userName.ToUpperInvariant();

            using (var db = _storageWrapper.GetDbContext(ContextForEntity.Ocss, StorageAccessType.Write))
            {
                var res = db.Ocss.Where(m => m.UserName.Equals(name) && m.UserRealm.Equals(realmText));
                db.Ocss.RemoveRange(res);

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the first row matching all four key parts, or null. No ordering is applied, so
        /// if several rows match, which one comes back is not defined here.
        /// </summary>
        private DbOcsEntry FindItem(string realmText, string userName, string computerKey, string componentType, ContextAndLockObject db)
        {
            return db.Ocss.Where(o =>
                o.UserRealm.Equals(realmText) &&
                o.UserName.Equals(userName) &&
                o.ComponentId.Equals(computerKey) &&
                o.ComponentType.Equals(componentType)).FirstOrDefault();
        }

        /// <summary>
        /// Method to load all stored OCS data.
        /// </summary>
        public List<OcsCompleteObject> LoadAllOcss(List<string> knownComponents)
        {
            var ocsObjects = new List<OcsCompleteObject>();

            var entries = new List<DbOcsEntry> ();
            using (var db = _storageWrapper.GetDbContext(ContextForEntity.Ocss, StorageAccessType.Read))
            {
                // ToList loads all rows while the context is open, so the loop below works on
                // in-memory entries after disposal.
                entries = db.Ocss.ToList();
            }
            foreach(var entry in entries)
            {
                ocsObjects.Add (new OcsCompleteObject
                {
                    UserName = entry.UserName,
                    UserRealm = entry.UserRealm,
                    ComponentId = entry.ComponentId,
                    ComponentType = entry.ComponentType,
                    Data = JsonConvert.DeserializeObject<OcsData>(entry.Details)
                });
            }
            return ocsObjects;
        }
    }
}
