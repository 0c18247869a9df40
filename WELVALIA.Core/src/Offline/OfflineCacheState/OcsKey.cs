/*
 * Identifies one offline cache state entry by realm, user, computer key and component type. The
 * user name is upper-cased with invariant rules, so names that differ only in case give the same
 * key.
 */
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.Offline.OfflineCacheState
{
	public class OcsKey
	{
		public RealmKey Realm { get; private set; }
		public string UserName { get; private set; }
		public string ComputerKey { get; private set; }
		public string ComponentType { get; private set; }

		public OcsKey(RealmKey realm, string userName, string computerKey, string componentType)
		{
			Realm = realm;
			UserName = userName.ToUpperInvariant();
			ComputerKey = computerKey;
			ComponentType = componentType;
		}
	}
}
