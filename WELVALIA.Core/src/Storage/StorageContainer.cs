/*
 * Holds one instance of each storage service the core uses, built by StorageProvider either from a
 * supplied factory in ActiveDirectory mode or from database-backed, optionally caching,
 * implementations in Database mode. All fields are public and writable, so callers read the
 * services straight from them. storageWrapper is not a constructor argument: it stays null until
 * assigned afterwards, which StorageProvider does only in Database mode.
 */
using WELVALIA.Core.DataVersion;
using WELVALIA.Core.AlrilixGroups;
using WELVALIA.Core.Groups;
using WELVALIA.Core.HardTokens.Storage;
using WELVALIA.Core.Mrk.Storage;
using WELVALIA.Core.Offline.OfflineCacheState.Storage;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Core.Settings;
using WELVALIA.Core.Servers.Storage;
using WELVALIA.Core.UserProperties;

namespace WELVALIA.Core.Storage
{
    public class StorageContainer
	{
		public IUserStorage userStorage = null;
		public ISettingsProvider settingsProvider = null;
		public IHardTokenStorage hardTokenStorage = null;
		public IMrkStorage mrkStorage = null;
		public IOcsStorage ocsStorage = null;
		public IRealmStorage realmStorage = null;
		public IDataVersion dataVersion = null;
		public IAlrilixGroups alrilixGroups = null;
		public IUserProperties userProperties = null;
		public IGroups groups = null;
		public IServerStorage servers = null;
		public StorageWrapper storageWrapper = null;

		/// <summary>
		/// Stores each argument as given; no argument is checked for null, so a null service stays
		/// null in its field.
		/// </summary>
		public StorageContainer(IUserStorage userStorage,
			ISettingsProvider settingsProvider,
			IHardTokenStorage hardTokenStorage,
			IMrkStorage mrkStorage,
			IOcsStorage ocsStorage,
			IRealmStorage realmStorage,
			IDataVersion dataVersion,
			IAlrilixGroups alrilixGroups,
			IUserProperties userProperties,
			IGroups groups,
			IServerStorage servers)
		{
			this.userStorage = userStorage;
			this.settingsProvider = settingsProvider;
			this.hardTokenStorage = hardTokenStorage;
			this.mrkStorage = mrkStorage;
			this.ocsStorage = ocsStorage;
			this.realmStorage = realmStorage;
			this.dataVersion = dataVersion;
			this.alrilixGroups = alrilixGroups;
			this.userProperties = userProperties;
			this.groups = groups;
			this.servers = servers;
		}
    }
}
