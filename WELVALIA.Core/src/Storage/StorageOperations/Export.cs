/*
 * Copies the data from the storage provider into a new, empty SQLite, SQL Server or PostgreSQL
 * target picked by the export settings. DoExport checks the type, then runs a storage-level copy
 * when the integration mode is ActiveDirectory and a database-level copy otherwise. In both cases
 * the target comes from CreateDbStorageWrapper. Every rejected input goes through
 * ThrowReadableError.
 */
using System;
using System.IO;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;

namespace WELVALIA.Core.Storage.StorageOperations
{
    static class Export
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        internal static void DoExport(
            DataExportSettings settings,
            ICoreConfigurationProvider integrationModeProvider,
            IStorageProvider storageProvider)
        {
            // Checked before anything is read or created, so an unknown type fails without
            // touching either storage.
            CheckType(settings.ExportType);

            // In ActiveDirectory mode the copy works through the storage objects of a
            // StorageContainer rather than between two database wrappers.
            if (integrationModeProvider.GetIntegrationMode() == IntegrationMode.ActiveDirectory)
            {
                Logger.Info("Doing storage level copy");
                StorageContainer storageContainer = storageProvider.Get();
                StorageContainer targetStorageContainer = CreateDbStorageContainer(settings);
                Copying_FromAd.DoStorageLevelCopy(storageContainer, targetStorageContainer);
            }
            else
            {
                Logger.Info("Doing database level copy");
                StorageWrapper source = storageProvider.Get().storageWrapper;
                StorageWrapper target = CreateDbStorageWrapper(settings);
                // The identity function o => o is passed as the last argument.
                Copying_Database.Copy(
                    source,
                    target,
                    false,
                    o => o);
            }

            // Runs only for SQLite targets and only after the copy has returned without throwing.
            if (settings.ExportType == "sqlite")
            {
                SqliteCommon.HelpConnectionsClosing();
            }
        }

        /// <summary>
        /// A single wrapper backs every storage, and the same settings provider and realm storage
        /// are given both to the user storage and to the container itself; the last five container
        /// arguments are null.
        /// </summary>
        private static StorageContainer CreateDbStorageContainer(DataExportSettings settings)
        {
            StorageWrapper storageWrapper = CreateDbStorageWrapper(settings);
            Settings.DatabaseSettingsProvider databaseSettingsProvider =
                new Settings.DatabaseSettingsProvider(storageWrapper);
            Realms.Storage.DatabaseRealmStorage databaseRealmStorage =
                new Realms.Storage.DatabaseRealmStorage(storageWrapper);
            return new StorageContainer(
                new Users.DatabaseUserStorage(
                    storageWrapper,
                    databaseSettingsProvider,
                    databaseRealmStorage),
                databaseSettingsProvider,
                new HardTokens.Storage.DatabaseHardTokenStorage(storageWrapper),
                new Mrk.Storage.DatabaseMrkStorage(storageWrapper),
                new Offline.OfflineCacheState.Storage.DatabaseOcsStorage(storageWrapper),
                databaseRealmStorage,
                null,
                null,
                null,
                null,
                null);
        }

        /// <summary>
        /// Validates the target and returns a wrapper already migrated to the latest schema. Any
        /// rejected input surfaces as a WelvaliaException with a readable message.
        /// </summary>
        private static StorageWrapper CreateDbStorageWrapper(DataExportSettings settings)
        {
            // Stays null for SQLite, which is located through SqliteDirectory instead, and is
            // passed as null to the connection check and to the wrapper.
            string dbConnectionString = null;

            if (settings.ExportType == "sqlite")
            {
                if (string.IsNullOrEmpty(settings.SqliteDirectory))
                {
                    ThrowReadableError("SQLite directory not specified.");
                }

                // Both paths are normalized before the prefix test, so case and trailing
                // separators do not matter: C:\Exports\ and c:\exports both become C:\EXPORTS.
                if (NormalizePath(settings.SqliteDirectory)
                    .StartsWith(NormalizePath(WELVALIAConstants.LocalDataFolderLocation)))
                {
                    ThrowReadableError("SQLite directory should not be inside ALRILIX data directory.");
                }

                // Directory.CreateDirectory does nothing when the directory already exists, so the
                // emptiness check below still applies.
                if (settings.CreateSqliteDirectory)
                {
                    Directory.CreateDirectory(settings.SqliteDirectory);
                }

                if (!Directory.Exists(settings.SqliteDirectory))
                {
                    ThrowReadableError("SQLite directory does not exist: " + settings.SqliteDirectory);
                }

                // A single file or subdirectory is enough to reject the directory.
                if (Directory.GetFiles(settings.SqliteDirectory).Length != 0 ||
                    Directory.GetDirectories(settings.SqliteDirectory).Length != 0)
                {
                    ThrowReadableError("SQLite directory is not empty: " + settings.SqliteDirectory);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(settings.DbConnectionString))
                {
                    ThrowReadableError("Database connection string not specified.");
                }

                // From here on the connection string has pooling disabled, both for the check and
                // for the wrapper.
                dbConnectionString = DatabasesCommon.DisableConnectionPooling(settings.DbConnectionString);
            }

            CheckDatabaseConnection(settings.ExportType, dbConnectionString);

            StorageWrapper targetStorageWrapper = new StorageWrapper(
                settings.ExportType, dbConnectionString, settings.SqliteDirectory,
                true, InitializationType.MIGRATE_TO_LATEST);
            try
            {
                // Whatever exception CheckEmpty throws is reported with the same message, and its
                // own details are dropped.
                Copying_Database.CheckEmpty(targetStorageWrapper);
            }
            catch (Exception)
            {
                ThrowReadableError("Target database is not empty");
            }

            return targetStorageWrapper;
        }

        private static string NormalizePath(string path)
        {
            // new Uri needs an absolute path and throws UriFormatException for a relative one,
            // which is not a WelvaliaException; for example C:\Data\Out\ becomes C:\DATA\OUT.
            return Path.GetFullPath(new Uri(path).LocalPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                .ToUpperInvariant();
        }

        private static void CheckDatabaseConnection(string dbType, string dbConnectionString)
        {
            DatabaseConnectionCheck.CheckResult result = DatabaseConnectionCheck.Check(dbType, dbConnectionString);
            // A null result counts as a pass, an error result stops the export, and any other
            // result only logs a warning and the export goes on.
            if (result == null)
            {
                return;
            }

            if (result.IsError)
            {
                ThrowReadableError($"Database connection check failed with message: {result.Message}");
            }

            Logger.Warn("Database connection check issued a warning: {0}", result.Message);
        }

        private static void CheckType(string type)
        {
            // Exactly three values are accepted and the comparison is case-sensitive, so SQLite or
            // MSSQL is rejected as an invalid type.
            if (string.IsNullOrEmpty(type))
            {
                ThrowReadableError("Type not specified.");
            }

            if (type == "sqlite")
            {
                return;
            }

            if (type == "mssql")
            {
                return;
            }

            if (type == "postgresql")
            {
                return;
            }

            ThrowReadableError($"Invalid type: {type}");
        }

        /// <summary>
        /// Logs and throws WelvaliaException so that its message reaches the export state shown to
        /// the caller.
        /// </summary>
        private static void ThrowReadableError(string message)
        {
            Logger.Error(message);

            throw new WelvaliaException(message);
        }
    }
}
