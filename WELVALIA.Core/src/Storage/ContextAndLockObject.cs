/*
 * Wraps one or more Entity Framework contexts together with storage locks for a set of entities,
 * so code inside a using block can read and write tables while those entities are locked. The
 * first constructor takes one context shared by all requested entities and locks only the first
 * entity. The second takes one context per entity and locks every entity in the list. Dispose
 * releases the locks the same way they were taken, then disposes the contexts if asked to. The set
 * properties and SaveChanges route to whichever mode is active.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace WELVALIA.Core.Storage
{
	public class ContextAndLockObject: IDisposable
	{
		/// <summary>
		/// Set only by the first constructor; when it is null the instance is in per-entity mode
		/// and every member uses _dbContextDict instead.
		/// </summary>
		private IDbContext _dbContext;
		/// <summary>
		/// Per-entity contexts from the second constructor; a set property looks up its own entity
		/// here, so a requested entity with no key throws KeyNotFoundException.
		/// </summary>
		private Dictionary<ContextForEntity, IDbContext> _dbContextDict;
		/// <summary>
		/// Entities the caller asked for; set properties throw for any entity not in this list, and
		/// locking and unlocking walk it.
		/// </summary>
		private List<ContextForEntity> _usableEntities;

		private bool _lockContext;
		private bool _disposeContext;
		private StorageAccessType _storageAccessType;
		private IStorageWrapper _storageWrapper;
		/// <summary>
		/// Chooses how FixDateTimeFromDb treats times whose kind is unspecified.
		/// </summary>
		private bool _dbReturnsUtcTime;


		/// <summary>
		/// Single-context mode. With locking on, only entities.First() is locked, so an empty list
		/// throws InvalidOperationException before any lock is taken.
		/// </summary>
		public ContextAndLockObject(IDbContext dbContext, List<ContextForEntity> entities, bool lockContext, bool disposeContext, IStorageWrapper storageWrapper, StorageAccessType storageAccessType, bool dbReturnsUtcTime)
		{
			_dbContext = dbContext;
			_lockContext = lockContext;
			_usableEntities = entities;
			_disposeContext = disposeContext;
			_storageWrapper = storageWrapper;
			_storageAccessType = storageAccessType;
			_dbReturnsUtcTime = dbReturnsUtcTime;

			if (_lockContext)
			{
				_storageWrapper.Lock(entities.First(), _storageAccessType);
			}
		}

		public ContextAndLockObject(Dictionary<ContextForEntity, IDbContext> dbContextDictionary, List<ContextForEntity> entities, bool lockContext, bool disposeContext, IStorageWrapper storageWrapper, StorageAccessType storageAccessType, bool dbReturnsUtcTime)
		{
			// Null here switches every member to the per-entity path.
			_dbContext = null;
			_dbContextDict = dbContextDictionary;
			_lockContext = lockContext;
			_usableEntities = entities;
			_disposeContext = disposeContext;
			_storageWrapper = storageWrapper;
			_storageAccessType = storageAccessType;
			_dbReturnsUtcTime = dbReturnsUtcTime;

			if (_lockContext)
			{
				// Each entity is locked in list order.
				foreach (ContextForEntity entity in _usableEntities)
				{
					_storageWrapper.Lock(entity, _storageAccessType);
				}
			}
		}

		/// <summary>
		/// Undoes the constructor: it unlocks the same entities that were locked (only the first in
		/// single-context mode, all of them otherwise), then disposes the context or contexts when
		/// disposeContext was true.
		/// </summary>
		public void Dispose()
		{
			if (_lockContext)
			{
				if (_dbContext != null)
				{
					_storageWrapper.UnLock(_usableEntities.First(), _storageAccessType);
				}
				else
				{
					foreach (ContextForEntity entity in _usableEntities)
					{
						_storageWrapper.UnLock(entity, _storageAccessType);
					}
				}
			}

			if (_disposeContext)
			{
				if (_dbContext != null)
				{
					_dbContext.Dispose();
				}
				else
				{
					// Dictionary contexts are disposed in ascending key order; ToList takes a
					// snapshot before any Dispose runs.
					foreach (KeyValuePair<ContextForEntity, IDbContext> pair in _dbContextDict.OrderBy(o => o.Key).ToList())
					{
						pair.Value.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Returns null in per-entity mode, so callers that work on the raw context need an
		/// instance from the first constructor.
		/// </summary>
		public IDbContext GetDbContext()
		{
			return _dbContext;
		}

		/// <summary>
		/// Each set property checks that its entity was requested, then returns the set from the
		/// shared context or from that entity's own context. Property names match ContextForEntity
		/// names because Copying_Database finds each entity type by looking up a property with the
		/// enum value's name, so renaming either side breaks that lookup.
		/// </summary>
		public DbSet<DbUserEntry> Users   // CAUTION: used by reflection
		{
			get
			{
				// The check runs before any context is touched, so the exception names the missing
				// entity rather than a missing dictionary key.
				if (!_usableEntities.Contains(ContextForEntity.Users))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.Users);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<DbUserEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.Users].Set<DbUserEntry>();
				}
			}
		}

		public DbSet<DbComponentEntry> Components   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.Components))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.Components);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<DbComponentEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.Components].Set<DbComponentEntry>();
				}
			}
		}

		public DbSet<DbHardTokenEntry> HardTokens   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.HardTokens))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.HardTokens);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<DbHardTokenEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.HardTokens].Set<DbHardTokenEntry>();
				}
			}
		}

		public DbSet<DbMrkEntry> Mrks   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.Mrks))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.Mrks);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<DbMrkEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.Mrks].Set<DbMrkEntry>();
				}
			}
		}

		public DbSet<DbOcsEntry> Ocss   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.Ocss))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.Ocss);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<DbOcsEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.Ocss].Set<DbOcsEntry>();
				}
			}
		}

		public DbSet<DbCoreSettingsEntry> CoreSettings   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.CoreSettings))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.CoreSettings);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<DbCoreSettingsEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.CoreSettings].Set<DbCoreSettingsEntry>();
				}
			}
		}

		public DbSet<DbRealmEntry> Realms   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.Realms))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.Realms);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<DbRealmEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.Realms].Set<DbRealmEntry>();
				}
			}
		}

		public DbSet<RadiusClientEntry> RadiusClients   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.RadiusClients))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.RadiusClients);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<RadiusClientEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.RadiusClients].Set<RadiusClientEntry>();
				}
			}
		}

		public DbSet<InvitationEntry> Invitations   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.Invitations))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.Invitations);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<InvitationEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.Invitations].Set<InvitationEntry>();
				}
			}
		}

		public DbSet<ApiConsumerEntry> ApiConsumers   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.ApiConsumers))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.ApiConsumers);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<ApiConsumerEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.ApiConsumers].Set<ApiConsumerEntry>();
				}
			}
		}

		public DbSet<ComponentTypeOptionsEntry> ComponentTypesOptions   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.ComponentTypesOptions))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.ComponentTypesOptions);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<ComponentTypeOptionsEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.ComponentTypesOptions].Set<ComponentTypeOptionsEntry>();
				}
			}
		}

		public DbSet<DbInfoEntry> DbInfo   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.DbInfo))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.DbInfo);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<DbInfoEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.DbInfo].Set<DbInfoEntry>();
				}
			}
		}

		public DbSet<IdentityProviderConfigurationEntry> IdentityProviderConfigurations   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.IdentityProviderConfigurations))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.IdentityProviderConfigurations);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<IdentityProviderConfigurationEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.IdentityProviderConfigurations].Set<IdentityProviderConfigurationEntry>();
				}
			}
		}

		public DbSet<ServerEntry> Servers   // CAUTION: used by reflection
		{
			get
			{
				if (!_usableEntities.Contains(ContextForEntity.Servers))
				{
					throw new Exception("StorageWrapper not requested for entity " + ContextForEntity.Servers);
				}

				if (_dbContext != null)
				{
					return _dbContext.Set<ServerEntry>();
				}
				else
				{
					return _dbContextDict[ContextForEntity.Servers].Set<ServerEntry>();
				}
			}
		}

		/// <summary>
		/// In per-entity mode every context in the dictionary is saved in enumeration order and the
		/// returned row counts are summed, e.g. 3 rows in Users and 2 in Components give 5. Each
		/// context saves on its own, so an exception from one leaves the earlier ones already
		/// saved.
		/// </summary>
		public int SaveChanges()
		{
			// The check comes before any save, so an instance opened for reading never commits,
			// even if entities were changed through its sets.
			if (_storageAccessType != StorageAccessType.Write)
			{
				throw new ArgumentException("wrong StorageAccessType, needs to be StorageAccessType.Write for this operation");
			}

			if (_dbContext != null)
			{
				return _dbContext.SaveChanges();
			}
			else
			{
				int result = 0;
				foreach (KeyValuePair<ContextForEntity, IDbContext> c in _dbContextDict)
				{
					result += c.Value.SaveChanges();
				}
				return result;
			}
		}

		/// <summary>
		/// Returns the value as a UTC-kind time. Example with a local offset of +02:00 and 12:00 of
		/// unspecified kind: with _dbReturnsUtcTime true the result is 12:00 Utc; otherwise
		/// ToUniversalTime treats it as local and returns 10:00 Utc. Local values are converted the
		/// same way, and Utc values pass through unchanged.
		/// </summary>
		public DateTime FixDateTimeFromDb(DateTime orig)
		{
			if (orig.Kind == DateTimeKind.Unspecified)
			{
				if (_dbReturnsUtcTime)
				{
					// the database stored the datetime in UTC (SQLite), but it was returned
					// as an "unspecified kind" time, causing it to be marked Local here
					return DateTime.SpecifyKind(orig, DateTimeKind.Utc);
				}
				else
				{
					// the database always returns local time here (PostgreSQL), but
					// it should be UTC as that is what we used to store
					return orig.ToUniversalTime();
				}
			}
			else if (orig.Kind == DateTimeKind.Local)
			{
				// this must have been read from a database that does not return kind
				// and it's UTC
				return orig.ToUniversalTime();
			}
			else
			{
				// turns out, this entity is kind aware and can be used as is
				// i.e. it's UTC
				return orig;
			}
		}
	}
}
