/*
 * Combines two realm storages behind one interface: the key equal to the integrated realm goes to
 * the AD storage, and every other key goes to the custom storage. Listing joins both results, AD
 * realms first, without removing duplicates. Each single-realm operation is forwarded unchanged,
 * so its result and any exception come from the chosen storage.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Realms.Storage
{
	public class RealmStorageMerged : IRealmStorage
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		
		private RealmKey IntegratedRealm;
		private IRealmStorage Storage_adRealm;
		private IRealmStorage Storage_customRealms;
		/// <summary>
		/// Fixed order that GetRealms follows.
		/// </summary>
		private IEnumerable<IRealmStorage> Storages;

		public RealmStorageMerged(RealmKey integratedRealm, IRealmStorage storage_adRealm, IRealmStorage storage_customRealms)
		{
			IntegratedRealm = integratedRealm;
			Storage_adRealm = storage_adRealm;
			Storage_customRealms = storage_customRealms;
			Storages = new List<IRealmStorage>
			{
				storage_adRealm,
				storage_customRealms
			};
		}
		
		private IRealmStorage GetStorageForRealm(RealmKey realm)
		{
			// Routing depends on RealmKey's == operator; any key not equal to the integrated realm
			// falls through to the custom storage.
			if(realm == IntegratedRealm)
			{
				Logger.Trace("Is integrated realm: {0}", realm);
				return Storage_adRealm;
			}
			
			Logger.Trace("Is other realm: {0}", realm);
			return Storage_customRealms;
		}

		public IEnumerable<Realm> GetRealms(bool withOrganizationalUnits)
		{
			var list = new List<Realm>();
			foreach(var storage in Storages)
			{
				Logger.Trace("Getting realms from storage: {0}", storage.GetType().Name);
				// AddRange enumerates the result, so a lazily yielding storage does its work only
				// after the second trace line.
				var realms = storage.GetRealms(withOrganizationalUnits);
				Logger.Trace("Retrieved realms from storage: {0}", storage.GetType().Name);
				list.AddRange(realms);
			}
			return list;
		}

		public Realm LoadRealm(RealmKey key, bool withOrganizationalUnits)
		{
			return GetStorageForRealm(key).LoadRealm(key, withOrganizationalUnits);
		}

		public void SaveRealm(Realm realm)
		{
			GetStorageForRealm(realm.Key).SaveRealm(realm);
		}

		public bool DeleteRealm(RealmKey key)
		{
			return GetStorageForRealm(key).DeleteRealm(key);
		}

		public bool RealmIsOwned(RealmKey key)
		{
			return GetStorageForRealm(key).RealmIsOwned(key);
		}

		public RealmSyncOptions GetSyncOptions(RealmKey key)
		{
			return GetStorageForRealm(key).GetSyncOptions(key);
		}

		public void SetSyncOptions(RealmKey key, RealmSyncOptions syncOptions)
		{
			GetStorageForRealm(key).SetSyncOptions(key, syncOptions);
		}

		public void SetLastSync(RealmKey key, DateTime lastSync)
		{
			GetStorageForRealm(key).SetLastSync(key, lastSync);
		}
	}
}
