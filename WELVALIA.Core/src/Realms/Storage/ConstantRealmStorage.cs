/*
 * Serves one fixed realm as read-only: lookups return it, writes throw NotSupportedException, and
 * it reports no ownership and no sync options. Requests that want organizational units reload them
 * through the supplied getter on every call and return the shared realm instance. Requests without
 * units return the copy made once at construction.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.Realms.Storage
{
	public class ConstantRealmStorage : IRealmStorage
	{
		private readonly Realm constantRealm;
		private readonly Realm constantRealm_noOrganizationalUnits;
		private readonly Func<IEnumerable<OrganizationalUnit>> organizationalUnitsGetter;
		private readonly object organizationalUnitsRefreshSync = new object();
		
		public ConstantRealmStorage(Realm constantRealm, Func<IEnumerable<OrganizationalUnit>> organizationalUnitsGetter)
		{
			this.constantRealm = constantRealm;
			constantRealm_noOrganizationalUnits = constantRealm.Copy_NoOrganizationalUnits();
			this.organizationalUnitsGetter = organizationalUnitsGetter;
		}

		/// <summary>
		/// Always yields exactly one realm.
		/// </summary>
		public IEnumerable<Realm> GetRealms(bool withOrganizationalUnits)
		{
			yield return GetRealm(withOrganizationalUnits);
		}

		/// <summary>
		/// Any other key throws NotSupportedException instead of returning null.
		/// </summary>
		public Realm LoadRealm(RealmKey key, bool withOrganizationalUnits)
		{
			if(key == constantRealm.Key)
				return GetRealm(withOrganizationalUnits);
			throw new NotSupportedException();
		}

		public void SaveRealm(Realm realm)
		{
			throw new NotSupportedException();
		}

		public bool DeleteRealm(RealmKey key)
		{
			throw new NotSupportedException();
		}

		public bool RealmIsOwned(RealmKey key)
		{
			return false;
		}

		public RealmSyncOptions GetSyncOptions(RealmKey key)
		{
			return null;
		}

		public void SetSyncOptions(RealmKey key, RealmSyncOptions syncOptions)
		{
			throw new NotSupportedException();
		}

		public void SetLastSync(RealmKey key, DateTime lastSync)
		{
			throw new NotSupportedException();
		}

		private Realm GetRealm(bool withOrganizationalUnits)
		{
			if(withOrganizationalUnits)
			{
				RefreshOrganizationalUnits();
				return constantRealm;
			}
			return constantRealm_noOrganizationalUnits;
		}

		private void RefreshOrganizationalUnits()
		{
			var organizationalUnits = organizationalUnitsGetter();		// this may be SLOW (may load all objects in the organizational structure)
			
			lock(organizationalUnitsRefreshSync)						// so never lock while doing slow things
				constantRealm.OrganizationalUnits = organizationalUnits;
		}
	}
}
