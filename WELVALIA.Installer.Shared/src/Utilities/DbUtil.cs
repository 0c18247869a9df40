/*
 * Clears stored data for the chosen database type. For "sqlite" it removes the local storage file
 * and its directory. For any other type it builds a StorageProvider with
 * InitializationType.CLEAR_DATABASE.
 */
using System.IO;
using WELVALIA.Constants;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces;
using NLog;

namespace WELVALIA.Installer.Shared.Utilities
{
    public static class DbUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void DeleteDatabaseData(string dbType, string dbConnectionString)
        {
            // Only whether a connection string was supplied is logged, never its content.
            Logger.Trace("Deleting database data: {0}, {1}", dbType, !string.IsNullOrEmpty(dbConnectionString));

            if (dbType == "sqlite")
            {
                Logger.Trace("Removing database file: {0}", WELVALIAConstants.DatabaseStorageFile);
                if (File.Exists(WELVALIAConstants.DatabaseStorageFile))
                {
                    File.Delete(WELVALIAConstants.DatabaseStorageFile);
                }
                if (Directory.Exists(WELVALIAConstants.DatabaseStorageDir))
                {
                    Directory.Delete(WELVALIAConstants.DatabaseStorageDir, true);
                }
            }
            else
            {
                AllDbConfiguration.DisableSqlite = true;

                // SQLite is switched off first. The provider gets a copy of the connection string
                // with pooling disabled. No method is called on the instance after construction.
                var databaseStorage = new StorageProvider(null, IntegrationMode.Database, false, dbType, DatabasesCommon.DisableConnectionPooling(dbConnectionString), InitializationType.CLEAR_DATABASE);
            }
        }
    }
}
