using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Realms;
using Force.DeepCloner;
using NLog;

namespace WELVALIA.Core.Realms.Storage
{
	/// <summary>
	/// Keeps every realm with its sync options in memory, keyed by the key text, and writes each
	/// change through to the wrapped storage first. Once any cache step fails, the instance
	/// switches to the wrapped storage for good.
	/// </summary>
	public class PermanentCachingRealmStorage : PermanentCachingBase, IRealmStorage
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly IRealmStorage _underlyingStorage;
		/// <summary>
		/// The lock is static, so all instances share it even though each instance has its own
		/// dictionary.
		/// </summary>
		private static ReaderWriterLockSlim _rwLockRealms = new ReaderWriterLockSlim();
		private Dictionary<string, RealmWithSyncOptions> _realmsWithSync = new Dictionary<string, RealmWithSyncOptions>();

		public PermanentCachingRealmStorage(IRealmStorage underlyingStorage)
		{
			_underlyingStorage = underlyingStorage;
			LoadRealms();
		}

		/// <summary>
		/// Called outside the write lock, after the failing step has released it. The flag is set
		/// inside the lock so no reader sees a null dictionary while the flag is still false.
		/// </summary>
		private void UnloadCache()
		{
			WithWriteLock(_rwLockRealms, () =>
			{
				_forceUseUnderlyingStorage = true;
				_realmsWithSync = null;
			});
			Logger.Error("Error occured in PermanentCachingStorage, using DB connection only (RealmStorage)");
		}

		/// <summary>
		/// Runs from the constructor, so a failure here leaves the instance using the database only
		/// from the start. Realms are loaded with organizational units because LoadRealm and
		/// GetRealms strip them from the cached copy on demand.
		/// </summary>
		private void LoadRealms()
		{
			var unloadCache = false;
			WithWriteLock(_rwLockRealms, () =>
			{
				try
				{
					var realms = _underlyingStorage.GetRealms(true);
					foreach (var realm in realms)
					{
						var syncOptions = _underlyingStorage.GetSyncOptions(realm.Key);
						// Add throws on a duplicate key text, which turns the cache off instead of
						// keeping one of the duplicates.
						_realmsWithSync.Add(realm.Key.Text, new RealmWithSyncOptions { Realm = realm, SyncOptions = syncOptions });
					}
					// Guards against the enumerable yielding a different set on the second
					// enumeration than the one just cached.
					if (_realmsWithSync.Count != realms.Count()) throw new Exception("Cache LoadRealms not succesfull");
				}
				catch (Exception ex)
				{
					Logger.Error(ex, $"Error occured, turning off cache, {GetCaller()}.");
					unloadCache = true;
				}
			});

			if (unloadCache)
				UnloadCache();
		}

		/// <summary>
		/// Deletes the realm.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <remarks>If the realm does not exist, the method does nothing.</remarks>
		/// <returns><c>true</c> if deletion was successful</returns>
		public bool DeleteRealm(RealmKey key)
		{
			var unloadCache = false;
			// The database delete runs first and its result is returned even when the cache step
			// fails. A failure from the database itself propagates and leaves the cache untouched.
			var result = WithWriteLock(_rwLockRealms, () =>
			{
				// Delete in underlying storage
				var result2 = _underlyingStorage.DeleteRealm(key);

				if (!_forceUseUnderlyingStorage)
					try
					{
						// In-memory Cache remove
						_realmsWithSync.Remove(key.Text);
					}
					catch (Exception ex)
					{
						Logger.Error(ex, $"Error occured, turning off cache, {GetCaller()}.");
						unloadCache = true;
					}
				return result2;
			});

			if (unloadCache)
				UnloadCache();

			return result;
		}

		/// <summary>
		/// Gets all realms.
		/// </summary>
		public IEnumerable<Realm> GetRealms(bool withOrganizationalUnits)
		{
			// The flag is read without the lock, so a call racing with UnloadCache may still reach
			// the dictionary after it has been nulled. The catch then falls through to the
			// database.
			if (!_forceUseUnderlyingStorage)
				try
				{
					// ToList runs inside the read lock so that the enumeration finishes before any
					// writer can change the dictionary.
					return WithReadLock(_rwLockRealms,
						() => _realmsWithSync.Values.Select(o => TransformRealm(o.Realm, useCopy, withOrganizationalUnits)).ToList());

				}
				catch (Exception ex)
				{
					Logger.Error(ex, $"Error occured, turning off cache, {GetCaller()}.");
					UnloadCache();
				}

			return _underlyingStorage.GetRealms(withOrganizationalUnits);
		}

		/// <summary>
		/// Gets the synchronize options.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <exception cref="WelvaliaRealmNotFoundException"></exception>
		/// <returns>If the realm exists, the sync options are returned, otherwise WelvaliaRealmNotFoundException is thrown.</returns>
		public RealmSyncOptions GetSyncOptions(RealmKey key)
		{
			if (!_forceUseUnderlyingStorage)
				return WithReadLock(_rwLockRealms, () =>
				{
					RealmWithSyncOptions item;
					if (_realmsWithSync.TryGetValue(key.Text, out item))
					{
						// A missing options object is returned as a fresh default, not as null,
						// matching the database layer.
						if (item.SyncOptions == null) return new RealmSyncOptions();
						return useCopy ? item.SyncOptions.DeepClone() : item.SyncOptions;
					}

					// Unlike the write paths, this exception reaches the caller and does not turn
					// the cache off.
					throw WelvaliaRealmNotFoundException.Construct(key.ToString());
				});

			return _underlyingStorage.GetSyncOptions(key);
		}

		/// <summary>
		/// Loads the realm.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="withOrganizationalUnits">if set to <c>true</c> the organizational units will be loadet also.</param>
		/// <returns>The realm if found, otherwise null.</returns>
		public Realm LoadRealm(RealmKey key, bool withOrganizationalUnits)
		{
			if (!_forceUseUnderlyingStorage)
				return WithReadLock(_rwLockRealms, () =>
				{
					RealmWithSyncOptions rws;
					// cache only contains realms with organizational units - if we load only without, transform now
					if (_realmsWithSync.TryGetValue(key.Text, out rws)) return TransformRealm(rws.Realm, useCopy, withOrganizationalUnits);
					return null;
				});

			return _underlyingStorage.LoadRealm(key, withOrganizationalUnits);
		}

		/// <summary>
		/// Copy_NoOrganizationalUnits already yields a separate object, so the deep clone is
		/// skipped in that case. The cached instance itself is returned only when units are wanted
		/// and useCopy is false.
		/// </summary>
		public Realm TransformRealm(Realm orig, bool useCopy, bool withOrganizationalUnits)
		{
			var ret = orig;
			var copied = false;

			if (!withOrganizationalUnits)
			{
				// throw away organizational units from the copy
				ret = ret.Copy_NoOrganizationalUnits();
				copied = true;
			}

			if (useCopy && !copied)
				ret = ret.DeepClone();

			return ret;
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
			return _underlyingStorage.RealmIsOwned(key);
		}

		/// <summary>
		/// Saves the realm. Inserts the realm if it doesn't exist, otherwise updates the realm. 
		/// </summary>
		/// <param name="realm">The realm.</param>
		public void SaveRealm(Realm realm)
		{
			RealmCheck.CheckRealmForStorage(realm);

			if (!_forceUseUnderlyingStorage)
			{
				var realmtext = realm.Key.Text;
				var unloadCache = false;
				// The clone is taken before the write, so later changes by the caller do not reach
				// the cached entry.
				realm = useCopy ? realm.DeepClone() : realm;

				WithWriteLock(_rwLockRealms, () =>
				{
					_underlyingStorage.SaveRealm(realm);
					RealmWithSyncOptions item;
					if (_realmsWithSync.TryGetValue(realmtext, out item))
						try
						{
							// The existing entry is updated field by field, so its Key and
							// Category stay as first cached and its sync options are kept.
							item.Realm.Name = realm.Name;
							item.Realm.NameSuffix = realm.NameSuffix;
							item.Realm.OrganizationalUnits = realm.OrganizationalUnits;
							item.Realm.Settings = realm.Settings;
						}
						catch (Exception ex)
						{
							Logger.Error(ex, $"Error occured, turning off cache, {GetCaller()}.");
							unloadCache = true;
						}
					else
						try
						{
							//if the realm doesn't exist create it
							var syncOptions = new RealmSyncOptions { ServerPath = "", User = "", Password = "", SyncInterval = 0, LastSync = RealmSyncOptions.Never };
							// as there's no XML file with sync options, if this is a new realm, the database should be updated with empty sync options
							_realmsWithSync.Add(realmtext, new RealmWithSyncOptions { Realm = realm, SyncOptions = syncOptions });
						}
						catch (Exception ex)
						{
							Logger.Error(ex, $"Error occured, turning off cache, {GetCaller()}.");
							unloadCache = true;
						}
				});

				if (unloadCache)
					UnloadCache();
			}
			else
				_underlyingStorage.SaveRealm(realm);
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
			if (!_forceUseUnderlyingStorage)
			{
				var unloadCache = false;
				WithWriteLock(_rwLockRealms, () =>
				{
					// The database is written before the cache. If the cache has no entry or no
					// options, only the cache is dropped and the database change stands.
					_underlyingStorage.SetLastSync(key, lastSync);
					try
					{
						var realmtext = key.Text;

						RealmWithSyncOptions cacheEntry;
						if (!_realmsWithSync.TryGetValue(realmtext, out cacheEntry))
							throw WelvaliaRealmNotFoundException.Construct(key.ToString());
						if (cacheEntry.SyncOptions == null) throw new WelvaliaRealmException("Sync options was not defined yet.");
						cacheEntry.SyncOptions.LastSync = lastSync;
					}
					catch (Exception ex)
					{
						Logger.Error(ex, $"Error occured, turning off cache, {GetCaller()}.");
						unloadCache = true;
					}
				});

				if (unloadCache)
					UnloadCache();
			}
			else
				_underlyingStorage.SetLastSync(key, lastSync);
		}

		/// <summary>
		/// Sets the synchronize options.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="syncOptions">The sync options.</param>
		public void SetSyncOptions(RealmKey key, RealmSyncOptions syncOptions)
		{
			if (!_forceUseUnderlyingStorage)
			{
				var unloadCache = false;
				// The clone is both stored in the cache and passed on, so the caller's later edits
				// do not leak into the cached entry.
				syncOptions = useCopy ? syncOptions.DeepClone() : syncOptions;
				WithWriteLock(_rwLockRealms, () =>
				{
					_underlyingStorage.SetSyncOptions(key, syncOptions);
					try
					{
						var realmtext = key.Text;

						RealmWithSyncOptions cacheEntry;
						if (!_realmsWithSync.TryGetValue(realmtext, out cacheEntry))
							throw WelvaliaRealmNotFoundException.Construct(key.ToString());

						cacheEntry.SyncOptions = syncOptions;
					}
					catch (Exception ex)
					{
						Logger.Error(ex, $"Error occured, turning off cache, {GetCaller()}.");
						unloadCache = true;
					}
				});

				if (unloadCache)
					UnloadCache();
			}
			else
				_underlyingStorage.SetSyncOptions(key, syncOptions);
		}
	}
}
