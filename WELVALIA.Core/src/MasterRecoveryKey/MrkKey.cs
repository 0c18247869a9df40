/*
 * Immutable lookup key for a master recovery key. The user name is upper-cased so names match
 * case-insensitively, which means a null userName throws.
 */
using System;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.MasterRecoveryKey
{
	public class MrkKey
	{
		public RealmKey Realm { get; private set; }
		public string UserName { get; private set; }
		public string ComputerKey { get; private set; }
		public string ComponentType { get; private set; }

		public MrkKey(RealmKey realm, string userName, string computerKey, string componentType)
		{
			Realm = realm;
			UserName = userName.ToUpperInvariant();
			ComputerKey = computerKey;
			ComponentType = componentType;
		}
	}
}
