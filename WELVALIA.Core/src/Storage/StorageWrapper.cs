/*
 * Hands out database contexts for the configured backend type and guards SQLite access with
 * reader-writer locks. The constructor creates or touches the database once: Sqlite_One keeps one
 * shared context and one lock, Sqlite_Legacy creates one lock and one briefly opened context per
 * ContextForEntity value, and MsSql or PostgreSql open and dispose a context with the requested
 * initialization. GetDbContext wraps contexts, entities, access type and this wrapper in a
 * ContextAndLockObject, and Lock/UnLock take locks only for the two SQLite types.
 */
using WELVALIA.Core.Storage.DbContextsOne;
using System;
using System.Collections.Concurrent;

namespace WELVALIA.Core.Storage
{
	public class StorageWrapper : IStorageWrapper
	{
		/// <summary>
		/// Long-lived contexts; only Sqlite_One adds one, keyed by its type name, and
		/// DisposeContexts disposes them.
		/// </summary>
		ConcurrentDictionary<string, IDbContext> _dbContexts;
		private string _dbType;
		private string _dbConnectionString;
		private string _sqliteDirectory;
		private bool _sqlitePrepareFile;
		public string _sqliteModelCacheKey;
		/// <summary>
		/// Keyed by the Sqlite_One type name, or by each ContextForEntity name for Sqlite_Legacy;
		/// other types have no locks.
		/// </summary>
		ConcurrentDictionary<string, System.Threading.ReaderWriterLockSlim> _rwLocks;

		public StorageWrapper(string dbType, string dbConnectionString, string sqliteDirectory, bool isExport, InitializationType initializationType)
		{
			_dbType = dbType;
			_dbConnectionString = dbConnectionString;
			_sqliteDirectory = sqliteDirectory;
			// An export skips file preparation and gets the current UTC tick count as model cache
			// key; normal use prepares files and leaves the key empty.
			_sqlitePrepareFile = !isExport;
			_sqliteModelCacheKey = isExport ? DateTime.UtcNow.Ticks.ToString() : "";

			_dbContexts = new ConcurrentDictionary<string, IDbContext>();
			_rwLocks = new ConcurrentDictionary<string, System.Threading.ReaderWriterLockSlim>();

			switch (_dbType)
			{
				case DbBaseTypes.Sqlite_One:
					{
						_rwLocks.TryAdd(DbBaseTypes.Sqlite_One, new System.Threading.ReaderWriterLockSlim());

						// The shared context always uses the fixed DatabaseStorageFile path, not
						// sqliteDirectory.
						_dbContexts.TryAdd(DbBaseTypes.Sqlite_One, new SqliteDbContext(WELVALIA.Constants.WELVALIAConstants.DatabaseStorageFile, false));
					}
					break;

				case DbBaseTypes.Sqlite_Legacy:
					{
						// Only here is initialize true, so each entity's file is set up once
						// before any lock is taken; later contexts use initialize false.
						foreach (ContextForEntity foreachEntity in Enum.GetValues(typeof(ContextForEntity)))
						{
							_rwLocks.TryAdd(foreachEntity.ToString(), new System.Threading.ReaderWriterLockSlim());

							var db = GetDbContextForEntity(foreachEntity, new SqliteConfiguration() {
								initialize = true,
								test = false,
								prepareFile = _sqlitePrepareFile,
								directory = sqliteDirectory,
								modelCacheKey = _sqliteModelCacheKey
							});

							// Touch the database, to be able to create it before lock
							try
							{
							}
							finally
							{
								if (db != null) db.Dispose();
							}
						}
					}
					break;

				// Only the constructor applies the caller's initializationType; contexts handed
				// out later use DO_NOTHING.
				case DbBaseTypes.MsSql:
					{
						// Touch the database, to be able to create it before lock
						using (var db = new MsSqlDbContext(_dbConnectionString, initializationType))
						{
						}
					}
					break;

				case DbBaseTypes.PostgreSql:
					{
						// Touch the database, to be able to create it before lock
						using (var db = new PostgreSqlDbContext(_dbConnectionString, initializationType))
						{
						}
					}
					break;
			}
		}

		/// <summary>
		/// Sqlite_One uses its single lock for every entity; Sqlite_Legacy falls through to the
		/// entity's own lock; MsSql, PostgreSql and unknown types take none. Any access type other
		/// than Read takes the write lock. With ReaderWriterLockSlim's default no-recursion policy,
		/// a thread entering the same lock again before exiting throws LockRecursionException.
		/// </summary>
		public void Lock(ContextForEntity entity, StorageAccessType storageAccessType)
		{
			switch (_dbType)
			{
				case DbBaseTypes.Sqlite_One:
					if (storageAccessType == StorageAccessType.Read)
					{
						_rwLocks[DbBaseTypes.Sqlite_One].EnterReadLock();
					}
					else
					{
						_rwLocks[DbBaseTypes.Sqlite_One].EnterWriteLock();
					}
					return;

				case DbBaseTypes.Sqlite_Legacy:
					break;

				default:
					return;
			}

			if (storageAccessType == StorageAccessType.Read)
			{
				_rwLocks[entity.ToString()].EnterReadLock();
			}
			else
			{
				_rwLocks[entity.ToString()].EnterWriteLock();
			}
		}

		/// <summary>
		/// Must mirror Lock with the same entity and access type on the locking thread, since
		/// ReaderWriterLockSlim throws SynchronizationLockException when exiting a mode it does not
		/// hold.
		/// </summary>
		public void UnLock(ContextForEntity entity, StorageAccessType storageAccessType)
		{
			switch (_dbType)
			{
				case DbBaseTypes.Sqlite_One:
					if (storageAccessType == StorageAccessType.Read)
					{
						_rwLocks[DbBaseTypes.Sqlite_One].ExitReadLock();
					}
					else
					{
						_rwLocks[DbBaseTypes.Sqlite_One].ExitWriteLock();
					}
					return;

				case DbBaseTypes.Sqlite_Legacy:
					break;

				default:
					return;
			}

			if (storageAccessType == StorageAccessType.Read)
			{
				_rwLocks[entity.ToString()].ExitReadLock();
			}
			else
			{
				_rwLocks[entity.ToString()].ExitWriteLock();
			}
		}

		public ContextAndLockObject GetDbContext(ContextForEntity entity, StorageAccessType storageAccessType)
		{
			return CreateDbContext(entity, storageAccessType);
		}

		public ContextAndLockObject GetDbContext(System.Collections.Generic.List<ContextForEntity> entities, StorageAccessType storageAccessType)
		{
			return CreateDbContext(entities, storageAccessType);
		}

		/// <summary>
		/// Sqlite_One returns the shared context, Sqlite_Legacy a new per-entity context, and MsSql
		/// or PostgreSql a new context with DO_NOTHING; an unknown type throws.
		/// </summary>
		ContextAndLockObject CreateDbContext(ContextForEntity entity, StorageAccessType storageAccessType)
		{
			switch (_dbType)
			{
				case DbBaseTypes.Sqlite_One:
					return new ContextAndLockObject(_dbContexts[DbBaseTypes.Sqlite_One], new System.Collections.Generic.List<ContextForEntity> { entity }, true, false, this, storageAccessType, false);

				case DbBaseTypes.Sqlite_Legacy:
					var db = GetDbContextForEntity(entity, new SqliteConfiguration() { initialize = false, test = false, prepareFile = _sqlitePrepareFile, directory = _sqliteDirectory, modelCacheKey = _sqliteModelCacheKey });
					return new ContextAndLockObject(db, new System.Collections.Generic.List<ContextForEntity> { entity }, true, true, this, storageAccessType, false);

				case DbBaseTypes.MsSql:
					return new ContextAndLockObject(new MsSqlDbContext(_dbConnectionString, InitializationType.DO_NOTHING), new System.Collections.Generic.List<ContextForEntity> { entity }, false, true, this, storageAccessType, true);

				case DbBaseTypes.PostgreSql:
					return new ContextAndLockObject(new PostgreSqlDbContext(_dbConnectionString, InitializationType.DO_NOTHING), new System.Collections.Generic.List<ContextForEntity> { entity }, false, true, this, storageAccessType, true);

				default:
					throw new Exception("Undefined DBType");
			}
		}

		/// <summary>
		/// Sqlite_Legacy maps each listed entity to its own new context, so an empty list gives an
		/// empty dictionary and a duplicate entity makes Dictionary.Add throw ArgumentException.
		/// Other types create one context carrying the whole list.
		/// </summary>
		ContextAndLockObject CreateDbContext(System.Collections.Generic.List<ContextForEntity> entities, StorageAccessType storageAccessType)
		{
			System.Collections.Generic.Dictionary<ContextForEntity, IDbContext> dbs;

			switch (_dbType)
			{
				case DbBaseTypes.Sqlite_One:
					return new ContextAndLockObject(_dbContexts[DbBaseTypes.Sqlite_One], entities, true, false, this, storageAccessType, false);

				case DbBaseTypes.Sqlite_Legacy:
					dbs = new System.Collections.Generic.Dictionary<ContextForEntity, IDbContext>();
					foreach (var entity in entities)
					{
						dbs.Add(entity, GetDbContextForEntity(entity, new SqliteConfiguration() { initialize = false, test = false, prepareFile = _sqlitePrepareFile, directory = _sqliteDirectory, modelCacheKey = _sqliteModelCacheKey }));
					}
					break;

				case DbBaseTypes.MsSql:
					return new ContextAndLockObject(new MsSqlDbContext(_dbConnectionString, InitializationType.DO_NOTHING), entities, false, true, this, storageAccessType, true);

				case DbBaseTypes.PostgreSql:
					return new ContextAndLockObject(new PostgreSqlDbContext(_dbConnectionString, InitializationType.DO_NOTHING), entities, false, true, this, storageAccessType, true);

				default:
					throw new Exception("Undefined DBType");
			}

			// Reached only by Sqlite_Legacy; every other case returns or throws inside the switch.
			return new ContextAndLockObject(dbs, entities, true, true, this, storageAccessType, false);
		}

		/// <summary>
		/// Maps each ContextForEntity value to its own SQLite context class with the given
		/// configuration. An unmatched value throws, and since the constructor loops over every
		/// enum value, a new value without a case here makes a Sqlite_Legacy wrapper fail to
		/// construct.
		/// </summary>
		IDbContext GetDbContextForEntity(ContextForEntity entity, SqliteConfiguration sqliteConfig)
		{
			switch (entity)
			{
				case ContextForEntity.ApiConsumers:
					return new DbContexts.ApiConsumersDbContext(sqliteConfig);
				case ContextForEntity.Components:
					return new DbContexts.ComponentsDbContext(sqliteConfig);
				case ContextForEntity.ComponentTypesOptions:
					return new DbContexts.ComponentTypesOptionsDbContext(sqliteConfig);
				case ContextForEntity.CoreSettings:
					return new DbContexts.CoreSettingsDbContext(sqliteConfig);
				case ContextForEntity.DbInfo:
					return new DbContexts.DbInfoDbContext(sqliteConfig);
				case ContextForEntity.HardTokens:
					return new DbContexts.HardTokensDbContext(sqliteConfig);
				case ContextForEntity.IdentityProviderConfigurations:
					return new DbContexts.IdentityProviderConfigurationsDbContext(sqliteConfig);
				case ContextForEntity.Invitations:
					return new DbContexts.InvitationsDbContext(sqliteConfig);
				case ContextForEntity.Mrks:
					return new DbContexts.MrksDbContext(sqliteConfig);
				case ContextForEntity.Ocss:
					return new DbContexts.OcssDbContext(sqliteConfig);
				case ContextForEntity.RadiusClients:
					return new DbContexts.RadiusClientsDbContext(sqliteConfig);
				case ContextForEntity.Realms:
					return new DbContexts.RealmsDbContext(sqliteConfig);
				case ContextForEntity.Users:
					return new DbContexts.UsersDbContext(sqliteConfig);
                case ContextForEntity.Servers:
                    return new DbContexts.ServersDbContext(sqliteConfig);
                default:
					throw new Exception("Undefined ContextForEntity");
			}
		}

		/// <summary>
		/// Disposes only the contexts in _dbContexts, which exist only for Sqlite_One; contexts
		/// handed out by GetDbContext are untouched, and disposed entries stay in the dictionary.
		/// </summary>
		public void DisposeContexts()
		{
			foreach (var kvp in _dbContexts)
			{
				kvp.Value.Dispose();
			}
		}
	}
}
