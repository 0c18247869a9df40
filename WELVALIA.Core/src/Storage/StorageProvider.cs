/*
 * Builds the storage services once, in the constructor, from the integration mode. ActiveDirectory
 * mode calls the supplied factory; Database mode creates a StorageWrapper, migrates an old
 * single-file SQLite store into a legacy SQLite target when that file exists, then fills a
 * StorageContainer with direct database storage or, for legacy SQLite with caching on, permanent
 * caching wrappers around several services. Get returns that container unchanged.
 */
using WELVALIA.Core.DataVersion;
using WELVALIA.Core.Groups;
using WELVALIA.Core.HardTokens.Storage;
using WELVALIA.Core.Mrk.Storage;
using WELVALIA.Core.Offline.OfflineCacheState.Storage;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Core.Settings;
using WELVALIA.Core.Servers.Storage;
using WELVALIA.Core.Users;
using System;
using System.IO;
using System.Threading;
using WELVALIA.Core.UserProperties;
using WELVALIA.Utilities.Realms;
using WELVALIA.Constants;

using NLog;

namespace WELVALIA.Core.Storage
{
	public class StorageProvider : IStorageProvider
	{
		/// <summary>
		/// Number of migration attempts: with 3, attempts 0 and 1 log "will try again" and
		/// continue, attempt 2 logs "this was last attempt" and rethrows.
		/// </summary>
		private const byte maxMigrationRepetition = 3;

		private StorageContainer storage = null;

		/// <summary>
		/// Any mode other than ActiveDirectory or Database throws, so no instance exists without a
		/// chosen storage.
		/// </summary>
		public StorageProvider(Func<StorageContainer> createAdStorage,
			WELVALIA.Services.Interfaces.IntegrationMode mode,
			bool useStorageCache,
			string dbType,
			string dbConnectionString,
			InitializationType initializationType = InitializationType.MIGRATE_TO_LATEST)
		{
			if (mode == WELVALIA.Services.Interfaces.IntegrationMode.ActiveDirectory)
			{
				storage = createAdStorage();
			}
			else if (mode == WELVALIA.Services.Interfaces.IntegrationMode.Database)
			{
				var storageWrapper = new StorageWrapper(dbType, dbConnectionString, WELVALIAConstants.DatabaseStorageDir, false, initializationType);

				// Migration runs only for a legacy SQLite target with MIGRATE_TO_LATEST and an
				// existing old file; DoMigration deletes that file on success, so later starts
				// skip this block.
				if (dbType == Core.DbBaseTypes.Sqlite_Legacy
					&& initializationType == InitializationType.MIGRATE_TO_LATEST
					&& File.Exists(WELVALIAConstants.DatabaseStorageFile))
				{
					for (int subsequentMigrationAttempt = 0; subsequentMigrationAttempt < maxMigrationRepetition; subsequentMigrationAttempt++)
					{
						try
						{
							// Each retry repeats the whole copy into the same target
							// storageWrapper.
							DoMigration(storageWrapper);
						}
						catch (Exception ex)
						{
							Logger.Error(ex, $"Error during migration, Attempt {subsequentMigrationAttempt + 1} failed" + ((subsequentMigrationAttempt < maxMigrationRepetition - 1) ? ", will try again." : ", this was last attempt."));
							if (subsequentMigrationAttempt == maxMigrationRepetition - 1)
							{
								throw;
							}
							else
							{
								continue;
							}
						}

						// Reached only when DoMigration returned without throwing, ending the
						// retries.
						break;
					}
				}

				// Caching wrappers are used only for legacy SQLite with useStorageCache true;
				// every other combination gets direct database storage.
				if (dbType != Core.DbBaseTypes.Sqlite_Legacy || !useStorageCache)
				{
					// The same settings and realm instances go both into DatabaseUserStorage and
					// into the container, so user storage reads through the objects the container
					// exposes.
					var settingsProvider = new DatabaseSettingsProvider(storageWrapper);
					var realmProvider = new DatabaseRealmStorage(storageWrapper);

					storage = new StorageContainer(
						new DatabaseUserStorage(storageWrapper, settingsProvider, realmProvider),
						settingsProvider,
						new DatabaseHardTokenStorage(storageWrapper),
						new DatabaseMrkStorage(storageWrapper),
						new DatabaseOcsStorage(storageWrapper),
						realmProvider,
						new DatabaseDataVersion(storageWrapper),
						new AlrilixGroups.DatabaseAlrilixGroups(),
						new DatabaseUserProperties(),
						new DatabaseGroups(),
						new DatabaseServerStorage(storageWrapper));
				}
				else
				{
					// The caching settings and realm providers are shared with the user storage;
					// OCS, data version and the group and property services stay uncached.
					var cachingSettingsProvider = new PermanentCachingSettingsProvider(new DatabaseSettingsProvider(storageWrapper));
					var cachingRealmProvider = new PermanentCachingRealmStorage(new DatabaseRealmStorage(storageWrapper));
					var cachingUserStorage = new PermanentCachingUserStorage(new DatabaseUserStorage(storageWrapper, cachingSettingsProvider, cachingRealmProvider), cachingSettingsProvider);

					storage = new StorageContainer(
						cachingUserStorage,
						cachingSettingsProvider,
						new PermanentCachingHardTokenStorage(new DatabaseHardTokenStorage(storageWrapper)),
						new MasterRecoveryKey.Storage.PermanentCachingMrkStorage(new DatabaseMrkStorage(storageWrapper)),
						new DatabaseOcsStorage(storageWrapper),
						cachingRealmProvider,
						new DatabaseDataVersion(storageWrapper),
						new AlrilixGroups.DatabaseAlrilixGroups(),
						new DatabaseUserProperties(),
						new DatabaseGroups(),
						new PermanentCachingServerStorage(new DatabaseServerStorage(storageWrapper)));
				}

				// Assigned after construction since StorageContainer takes no wrapper argument.
				storage.storageWrapper = storageWrapper;
			}
			else
			{
				throw new Exception($"Unhandled mode: {mode}");
			}
		}

		/// <summary>
		/// Copies the single-file SQLite store into the target through Copying_Database.Copy with
		/// FixEntity as the conversion hook, then disposes the source contexts and deletes the old
		/// file.
		/// </summary>
		private static void DoMigration(StorageWrapper storageWrapper)
		{
			Logger.Debug($"Old database storage exists: {WELVALIAConstants.DatabaseStorageFile}");

			Logger.Debug($"Starting migration at: {DateTime.Now.TimeOfDay}");

			var storageFrom = new StorageWrapper(DbBaseTypes.Sqlite_One, null, WELVALIAConstants.DatabaseStorageDir, false, InitializationType.MIGRATE_TO_LATEST);

			Copying_Database.Copy(storageFrom, storageWrapper, true, FixEntity);

			Logger.Debug($"Deleting old database file: {WELVALIAConstants.DatabaseStorageFile} ...");

			// The source contexts are disposed first so they no longer hold the file that is
			// deleted next.
			storageFrom.DisposeContexts();
			try
			{
				File.Delete(WELVALIAConstants.DatabaseStorageFile);
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error deleting db file, retry in 5s");
				// After a failed delete, waits 5 seconds and forces finalization so unreferenced
				// connections can let go of the file, then tries once more; a second failure is
				// logged and thrown.
				Thread.Sleep(5000);

				SqliteCommon.HelpConnectionsClosing();

				try
				{
					File.Delete(WELVALIAConstants.DatabaseStorageFile);
				}
				catch (Exception e2)
				{
					Logger.Error(e2, "Error deleting db file again.");
					throw e2;
				}
			}

			Logger.Debug($"Deleting old database file '{WELVALIAConstants.DatabaseStorageFile}' succesfull.");
		}

		/// <summary>
		/// Rewrites a realm whose LastSync, converted to UTC, equals RealmSyncOptions.Never to
		/// RealmSyncOptions.Never_Db; every other entity returns unchanged. ToUniversalTime treats
		/// an Unspecified kind as local time, and a null SyncOptions yields null, which never
		/// equals Never, so nothing is assigned.
		/// </summary>
		static public Object FixEntity(Object entity)
		{
			var realmEntity = entity as DbRealmEntry;
			if (realmEntity != null)
			{
				if (realmEntity.SyncOptions?.LastSync.ToUniversalTime() == RealmSyncOptions.Never)
				{
					realmEntity.SyncOptions.LastSync = RealmSyncOptions.Never_Db;
				}
			}

			return entity;
		}

		/// <summary>
		/// Returns the container built in the constructor; in ActiveDirectory mode that is whatever
		/// the factory returned.
		/// </summary>
		public StorageContainer Get()
		{
			return storage;
		}

		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
	}
}
