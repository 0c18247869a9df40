/*
 * Caching layer over another IMrkStorage. The constructor loads every master recovery key into an
 * in-memory dictionary, and single lookups are then answered from it. Each write goes to the
 * underlying store first and then updates the dictionary. Any cache-side failure switches the
 * instance to pass-through mode, where calls go straight to the underlying storage. One
 * reader-writer lock guards all dictionary access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WELVALIA.Core.Mrk;
using WELVALIA.Core.Mrk.Storage;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Exceptions;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.MasterRecoveryKey.Storage
{
	public class PermanentCachingMrkStorage : PermanentCachingBase, IMrkStorage
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IMrkStorage _underlyingStorage;
		/// <summary>
		/// Keyed by GetMrkKey; set to null once the cache is switched off.
		/// </summary>
		private Dictionary<string, MrkCompleteObject> _mrks = new Dictionary<string, MrkCompleteObject>();
		/// <summary>
		/// Static, so one lock serializes cache access across all instances, even though each
		/// instance has its own dictionary.
		/// </summary>
		private static readonly ReaderWriterLockSlim _rwLockMrks = new ReaderWriterLockSlim();


		public PermanentCachingMrkStorage(IMrkStorage underlyingStorage)
		{
			_underlyingStorage = underlyingStorage;
			LoadMrks();
		}

		/// <summary>
		/// One-way: nothing here clears the flag again, so the instance stays in pass-through mode
		/// after the first failure.
		/// </summary>
		private void UnloadCache()
		{
			WithWriteLock(_rwLockMrks, () =>
			{
				_forceUseUnderlyingStorage = true;
				_mrks = null;
			});
			Logger.Error("Error occured in PermanentCachingStorage, using DB connection only (MrkStorage)");
		}

		private void LoadMrks()
		{
			bool unloadCache = false;
			WithWriteLock(_rwLockMrks, () =>
			{
				try
				{
					var mrks = _underlyingStorage.LoadAllMrks(null);
					foreach (var m in _underlyingStorage.LoadAllMrks(null))
					{
						_mrks.Add(GetMrkKey(m.UserRealm, m.UserName, m.ComponentId, m.ComponentType), m);
					}
					// Dictionary.Add throws on a duplicate key. Either that or a count mismatch
					// turns the cache off instead of serving an incomplete set.
					if (mrks.Count != _mrks.Count)
					{
						throw new Exception("Cache LoadMrks not succesfull");
					}
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
					unloadCache = true;
				}
			});
			if (unloadCache)
			{
				UnloadCache();
			}
		}

		/// <summary>
		/// Only the user name is upper-cased, so realm, computer key and component type must match
		/// exactly.
		/// </summary>
		private string GetMrkKey(string realm, string userName, string computerKey, string componentType)
		{
			return new StringJoin('.', '\\').Join(realm, userName.ToUpperInvariant(), computerKey, componentType);
		}

		private MrkCompleteObject FindItem(string key)
		{
			MrkCompleteObject retval;
			if (_mrks.TryGetValue(key, out retval))
			{
				return retval;
			}
			return null;
		}

		public void DeleteUser(RealmKey realm, string userName)
		{
			if (!_forceUseUnderlyingStorage)
			{
				bool unloadCache = false;
				string name = userName.ToUpperInvariant();
				string realmText = realm.Text;
				WithWriteLock(_rwLockMrks, () =>
				{
					// The underlying delete sits before the try, so its failure does not switch
					// off the cache. Cached entries match on the upper-cased name that SaveMrk
					// stores and on the realm text.
					_underlyingStorage.DeleteUser(realm, userName);
					try
					{
						foreach (var item in _mrks.Where(m => m.Value.UserName.Equals(name) && m.Value.UserRealm.Equals(realmText)).ToList())
						{
							_mrks.Remove(item.Key);
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
						unloadCache = true;
					}
				});
				if (unloadCache)
				{
					UnloadCache();
				}
			}
			else
			{
				_underlyingStorage.DeleteUser(realm, userName);
			}
		}

		/// <summary>
		/// Always bypasses the cache.
		/// </summary>
		public List<MrkCompleteObject> LoadAllMrks(List<string> knownComponents)
		{
			return _underlyingStorage.LoadAllMrks(knownComponents);
		}

		public MrkData LoadMrk(RealmKey realm, string userName, string computerKey, string componentType)
		{
			if (!_forceUseUnderlyingStorage)
			{
				try
				{
					string key = GetMrkKey(realm.Text, userName, computerKey, componentType);
					return WithReadLock(_rwLockMrks, () =>
					{
						// An empty computer key, or a key missing from the cache, yields
						// MrkData.Empty() without consulting the underlying storage.
						if (!string.IsNullOrEmpty(computerKey))
						{
							var res = FindItem(key);
							if (res != null)
							{
								return useCopy ? res.Data.Clone() : res.Data;
							}
						}
						return MrkData.Empty();
					});
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
					// After the error, execution falls through to the underlying storage below.
					UnloadCache();
				}
			}
			return _underlyingStorage.LoadMrk(realm, userName, computerKey, componentType);
		}

		public void SaveMrk(RealmKey realm, string userName, string computerKey, string componentType, MrkData mrkData)
		{
			if (!_forceUseUnderlyingStorage)
			{
				bool unloadCache = false;
				string userNameUp = userName.ToUpperInvariant();
				// When useCopy is set, later changes the caller makes to its object do not reach
				// the cached data.
				mrkData = useCopy ? mrkData.Clone() : mrkData;
				string key = GetMrkKey(realm.Text, userName, computerKey, componentType);
				WithWriteLock(_rwLockMrks, () =>
				{
					// The cache is updated only after the underlying save returns; a save failure
					// is not caught by this try.
					_underlyingStorage.SaveMrk(realm, userName, computerKey, componentType, mrkData);
					try
					{
						MrkCompleteObject item = FindItem(key);
						if (item == null)
						{
							// Stored upper-cased so that DeleteUser's comparison finds this entry.
							var tmp = new MrkCompleteObject
							{
								UserName = userNameUp,
								UserRealm = realm.Text,
								ComponentId = computerKey,
								ComponentType = componentType,
								Data = mrkData
							};
							_mrks.Add(key, tmp);
						}
						else
						{
							item.Data = mrkData;
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
						unloadCache = true;
					}
				});
				if (unloadCache)
				{
					UnloadCache();
				}
			}
			else
			{
				_underlyingStorage.SaveMrk(realm, userName, computerKey, componentType, mrkData);
			}
		}
	}
}
