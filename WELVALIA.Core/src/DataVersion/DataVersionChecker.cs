using NLog;
using System;

namespace WELVALIA.Core.DataVersion
{
    /// <summary>
    /// Compares the version and compatibility numbers built into this core with the ones in
    /// storage.
    /// </summary>
    public static class DataVersionChecker
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Checks data version and compatibility in above core and current storage. If data version
        /// above core is newer than in storage, it will migrate storage to newer version. If data compatibility
        /// is incompatible between above core and current storage, it will throw exception.
        /// </summary>
        public static void Check(IDataVersion dataVersion)
        {
            Logger.Trace("Handling data version");
            // When this goes up, add a matching step to Migrate in both IDataVersion classes.
            // Storage newer than this number is never migrated down.
            int core_dataVersion = 10;
            Logger.Trace("Core data version: {0}", core_dataVersion);
            int core_dataCompatibility = 10;
            Logger.Trace("Core data compatibility: {0}", core_dataCompatibility);

            Logger.Trace("Handling data version in storage container");
            int storage_dataVersion = dataVersion.GetDataVersion();
            Logger.Trace("Storage data version: {0}", storage_dataVersion);
            if (storage_dataVersion < core_dataVersion) // Storage version is older, so migrate to newer data version.
            {
                Logger.Trace("Moving storage data version");
                Logger.Trace("Migrating (if needed) from {0} to {1}", storage_dataVersion, core_dataVersion);
                // Migrate runs before Set, so a failed migration leaves the old version in place
                // and the next start tries it again.
                dataVersion.Migrate(storage_dataVersion);
                Logger.Trace("Writing new version={0}, compatibility={1}", core_dataVersion, core_dataCompatibility);
                dataVersion.Set(core_dataVersion, core_dataCompatibility);
            }

            // Read after any migration, so a store that was just upgraded passes. Any mismatch
            // stops startup, and that includes a store whose number is newer than the core's.
            int storage_dataCompatibility = dataVersion.GetDataCompatibility();
            Logger.Trace("Storage data compatibility: {0}", storage_dataCompatibility);
            if (core_dataCompatibility != storage_dataCompatibility)
            {
                Logger.Error("Incompatible storage (storage={0}, core={1}), please install latest Authentication server", storage_dataCompatibility, core_dataCompatibility);
                throw new Exception("Incompatible storage, please install latest Authentication server");
            }
        }
    }
}
