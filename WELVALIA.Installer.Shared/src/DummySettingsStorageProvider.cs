/*
 * Supplies a StorageContainer whose only provider is a JSON settings provider over in-memory
 * storage, so settings last only for the process.
 */
using WELVALIA.Core.Settings;
using WELVALIA.Core.Storage;

namespace WELVALIA.Installer.Shared
{
	internal class DummySettingsStorageProvider : IStorageProvider
	{
		private StorageContainer storage;
		public DummySettingsStorageProvider()
		{
			storage = new StorageContainer(null, new JsonSettingsProvider(new InMemorySettingsStorage()), null, null, null, null, null, null, null, null, null);
		}

		public StorageContainer Get()
		{
			return storage;
		}
	}
}
