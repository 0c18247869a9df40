/*
 * Stores realms as database rows through a storage wrapper that hands out disposable contexts,
 * opened for either read or write access on the realms entity. Reads copy rows into Realm objects
 * and deserialize the organizational units and settings from JSON text columns. Writes find the
 * row by key id and key type, change it or add it, and call SaveChanges before the context is
 * disposed. In the sync-option methods, the "never synced" value is stored as Never_Db in the
 * database and handed to callers as Never.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Realms;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Realms.Storage
{
    public class DatabaseRealmStorage : IRealmStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Assigned only in the constructor; each method opens and disposes its own context from
        /// it, so no context outlives a single call.
        /// </summary>
        private IStorageWrapper _storageWrapper;

        public DatabaseRealmStorage(IStorageWrapper storageWrapper)
        {
            _storageWrapper = storageWrapper;
            Logger.Debug("DatabaseRealmStorage instantiated");
        }

        /// <summary>
        /// Gets all realms.
        /// </summary>
        public IEnumerable<Realm> GetRealms(bool withOrganizationalUnits)
        {
            var ret = new List<Realm>();

            var dbRealms = new List<DbRealmEntry>();
            // ToList materializes the rows while the read context is open, so the JSON parsing
            // below works on the copied list after the context is disposed.
            using (var contextAndLockableObjectForRealms = _storageWrapper.GetDbContext(ContextForEntity.Realms, StorageAccessType.Read))
            {
                dbRealms = contextAndLockableObjectForRealms.Realms.ToList();
            }
            foreach (var r in dbRealms)
            {
                // Stays null when units are not requested, which separates "not loaded" from an
                // empty list: a request on a row whose JSON column is null yields an empty list.
                var organizationalUnits = (List<WELVALIA.Services.Interfaces.DTOs.OrganizationalUnit>)null;
                if (withOrganizationalUnits)
                {
                    organizationalUnits = new List<WELVALIA.Services.Interfaces.DTOs.OrganizationalUnit>();
                    if (r.OrganizationalUnitsJson != null)
                        organizationalUnits = JsonConvert.DeserializeObject<List<WELVALIA.Services.Interfaces.DTOs.OrganizationalUnit>>(r.OrganizationalUnitsJson);
                }

                // A row with a null Settings column gets a default settings object instead of a
                // null Settings property.
                var settings = new RealmSettingsSerializable();
                if (r.Settings != null)
                    settings = JsonConvert.DeserializeObject<RealmSettingsSerializable>(r.Settings);

                ret.Add(new Realm { Key = new RealmKey { Id = r.KeyId, Type = r.KeyType }, Name = r.Name, NameSuffix = r.NameSuffix, Category = r.Category, OrganizationalUnits = organizationalUnits, Settings = settings });
            }

            return ret;
        }

        /// <summary>
        /// Loads the realm.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="withOrganizationalUnits">if set to <c>true</c> the organizational units will be loadet also.</param>
        /// <returns>The realm if found, otherwise null.</returns>
        public Realm LoadRealm(RealmKey key, bool withOrganizationalUnits)
        {
            var r = (DbRealmEntry)null;
            using (var contextAndLockableObjectForRealms = _storageWrapper.GetDbContext(ContextForEntity.Realms, StorageAccessType.Read))
            {
                // Both KeyId and KeyType must match; if several rows share a key, as DeleteRealm
                // allows for, the first one found is returned.
                r = contextAndLockableObjectForRealms.Realms.FirstOrDefault(realm => realm.KeyId.Equals(key.Id) && realm.KeyType.Equals(key.Type));
            }

            // Builds the Realm the same way GetRealms does, including the null-versus-empty
            // handling of organizational units.
            if (r != null)
            {
                var organizationalUnits = (List<WELVALIA.Services.Interfaces.DTOs.OrganizationalUnit>)null;
                if (withOrganizationalUnits)
                {
                    organizationalUnits = new List<WELVALIA.Services.Interfaces.DTOs.OrganizationalUnit>();
                    if (r.OrganizationalUnitsJson != null)
                        organizationalUnits = JsonConvert.DeserializeObject<List<WELVALIA.Services.Interfaces.DTOs.OrganizationalUnit>>(r.OrganizationalUnitsJson);
                }

                var settings = new RealmSettingsSerializable();
                if (r.Settings != null)
                    settings = JsonConvert.DeserializeObject<RealmSettingsSerializable>(r.Settings);

                return new Realm { Key = new RealmKey { Id = r.KeyId, Type = r.KeyType }, Name = r.Name, NameSuffix = r.NameSuffix, Category = r.Category, OrganizationalUnits = organizationalUnits, Settings = settings };
            }

            return null;
        }

        /// <summary>
        /// Saves the realm. Inserts the realm if it doesn't exist, otherwise updates the realm. 
        /// </summary>
        /// <param name="realm">The realm.</param>
        public void SaveRealm(Realm realm)
        {
            RealmCheck.CheckRealmForStorage(realm);

            // An empty unit list is stored as a null column; for example, a realm with zero units
            // is saved as null and read back as an empty list when units are requested.
            string organizationalUnits = null;
            if (realm.OrganizationalUnits.Any())
                organizationalUnits = JsonConvert.SerializeObject(realm.OrganizationalUnits);

            using (var contextAndLockableObjectForRealms = _storageWrapper.GetDbContext(ContextForEntity.Realms, StorageAccessType.Write))
            {
                // The entry is loaded from the write context, so changes to its properties are
                // tracked and persisted by SaveChanges below.
                var entry = contextAndLockableObjectForRealms.Realms.Where(r => r.KeyId.Equals(realm.Key.Id) && r.KeyType.Equals(realm.Key.Type)).FirstOrDefault();
                if (entry != null)
                {
                    // Category and SyncOptions are left untouched on update; Category keeps the
                    // value it had when the row was inserted.
                    entry.Name = realm.Name;
                    entry.NameSuffix = realm.NameSuffix;
                    entry.OrganizationalUnitsJson = organizationalUnits;
                    entry.Settings = JsonConvert.SerializeObject(realm.Settings);
                }
                else
                {
                    //if there isn't sync options already, save empty sync options (LastSync NEVER_DB)
                    var syncOptions = new RealmSyncOptions { ServerPath = "", User = "", Password = "", SyncInterval = 0, LastSync = RealmSyncOptions.Never_Db };
                    // New rows get non-null sync options, which SetLastSync needs because it
                    // throws when SyncOptions is null.
                    contextAndLockableObjectForRealms.Realms.Add(new DbRealmEntry() { KeyId = realm.Key.Id, KeyType = realm.Key.Type, Name = realm.Name, NameSuffix = realm.NameSuffix, Category = realm.Category, SyncOptions = syncOptions, OrganizationalUnitsJson = organizationalUnits, Settings = JsonConvert.SerializeObject(realm.Settings) });
                }
                // Runs inside the using block, before the context is disposed; either the update
                // or the insert is persisted here.
                contextAndLockableObjectForRealms.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes the realm.
        /// </summary>
        /// <param name="key">The realm key.</param>
        /// <remarks>If the realm does not exist, the method does nothing.</remarks>
        /// <returns><c>true</c> if deletion was successful</returns>
        public bool DeleteRealm(RealmKey key)
        {
            using (var contextAndLockableObjectForRealms = _storageWrapper.GetDbContext(ContextForEntity.Realms, StorageAccessType.Write))
            {
                var dbRealms = contextAndLockableObjectForRealms.Realms.Where(r => r.KeyId.Equals(key.Id) && r.KeyType.Equals(key.Type));
                // Count runs the query once; zero matches returns false without calling
                // SaveChanges.
                var count = dbRealms.Count();
                if (count == 0)
                    return false;

                // Duplicate keys are all removed together; for example, two matching rows log a
                // warning with count 2, both are deleted, and the method returns true.
                if (count > 1)
                    Logger.Warn("Deleted more realms ({0}) with the same key: {1}", count, key);

                contextAndLockableObjectForRealms.Realms.RemoveRange(dbRealms);
                contextAndLockableObjectForRealms.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Returns true if the realm is owned by this instance, false otherwise
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// 	<c>true</c> if the realm is owned by this instance, false otherwise
        /// </returns>
        public bool RealmIsOwned(RealmKey key)
        {
            // Every key counts as owned here, whether or not a row exists for it.
            return true;
        }

        /// <summary>
        /// Gets the synchronize options.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <exception cref="WelvaliaRealmNotFoundException"></exception>
        /// <returns>If the realm exists, the sync options are returned, otherwise WelvaliaRealmNotFoundException is thrown.</returns>
        public RealmSyncOptions GetSyncOptions(RealmKey key)
        {
            var r = (DbRealmEntry)null;
            RealmSyncOptions syncOptions = null;

            using (var contextAndLockableObjectForRealmsRead = _storageWrapper.GetDbContext(ContextForEntity.Realms, StorageAccessType.Read))
            {
                r = contextAndLockableObjectForRealmsRead.Realms.Where(realm => realm.KeyId.Equals(key.Id) && realm.KeyType.Equals(key.Type)).FirstOrDefault();
                // The entry's dates are corrected with the context's own fix function while the
                // context is still open, before the sentinel comparison below.
                if (r != null)
                    r.FixDateTimeFromDb(contextAndLockableObjectForRealmsRead.FixDateTimeFromDb);
            }

            if (r == null)
                throw WelvaliaRealmNotFoundException.Construct(key.ToString());

            // A realm that exists but has no sync options yields a default RealmSyncOptions
            // instead of an exception.
            if (r.SyncOptions == null) return new RealmSyncOptions();

            // The sentinel replacement below is applied to the value returned by ShallowCopy, not
            // assigned to r.SyncOptions directly.
            syncOptions = r.SyncOptions.ShallowCopy();
            // Stored LastSync equal to Never_Db in UTC is reported as Never, so callers see Never
            // for a realm that has never synced.
            if (syncOptions.LastSync.ToUniversalTime() == RealmSyncOptions.Never_Db)
                syncOptions.LastSync = RealmSyncOptions.Never;

            return syncOptions;
        }

        /// <summary>
        /// Sets the synchronize options.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="syncOptions">The sync options.</param>
        public void SetSyncOptions(RealmKey key, RealmSyncOptions syncOptions)
        {
            // The reverse of GetSyncOptions: Never from the caller is written as Never_Db, and the
            // change is made on the value returned by ShallowCopy rather than by assigning to
            // syncOptions itself.
            var so = syncOptions.ShallowCopy();
            if (so.LastSync.ToUniversalTime() == RealmSyncOptions.Never)
                so.LastSync = RealmSyncOptions.Never_Db;

            using (var contextAndLockableObjectForRealms = _storageWrapper.GetDbContext(ContextForEntity.Realms, StorageAccessType.Write))
            {
                var r = contextAndLockableObjectForRealms.Realms.Where(realm => realm.KeyId.Equals(key.Id) && realm.KeyType.Equals(key.Type)).FirstOrDefault();
                // An unknown key throws before SaveChanges, so nothing is written.
                if (r == null)
                    throw WelvaliaRealmNotFoundException.Construct(key.ToString());

                // Replaces the whole sync options object rather than merging individual fields.
                r.SyncOptions = so;
                contextAndLockableObjectForRealms.SaveChanges();
            }
        }

        /// <summary>
        /// Sets the last synchronize time.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="lastSync">The last synchronize.</param>
        /// <exception cref="WelvaliaRealmNotFoundException">
        /// </exception>
        /// <exception cref="WelvaliaRealmException">Sync options was not defined yet.</exception>
        public void SetLastSync(RealmKey key, DateTime lastSync)
        {
            // Applies the same Never to Never_Db mapping as SetSyncOptions, so a caller passing
            // Never stores the database value.
            if (lastSync.ToUniversalTime() == RealmSyncOptions.Never)
                lastSync = RealmSyncOptions.Never_Db;

            using (var contextAndLockableObjectForRealms = _storageWrapper.GetDbContext(ContextForEntity.Realms, StorageAccessType.Write))
            {
                var r = contextAndLockableObjectForRealms.Realms.Where(realm => realm.KeyId.Equals(key.Id) && realm.KeyType.Equals(key.Type)).FirstOrDefault();
                if (r == null)
                    throw WelvaliaRealmNotFoundException.Construct(key.ToString());

                // Only LastSync is changed, so the row must already have sync options, such as
                // those SaveRealm inserts with a new realm.
                if (r.SyncOptions == null) throw new WelvaliaRealmException("Sync options was not defined yet.");
                r.SyncOptions.LastSync = lastSync;
                contextAndLockableObjectForRealms.SaveChanges();
            }
        }
    }
}
