using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Threading;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Exceptions;
using WELVALIA.Utilities.Realms;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.Storage
{
    /// <summary>
    /// Thread safe: with same IDbContext, same Set and any method can be called multiple times concurrently
    /// 
    /// Do NOT call GetValidationErrors, ValidateEntity, Dispose - to ensure thread safety.
    /// Exception: Dispose is called internally when creating a sessionless connection
    /// </summary>
    public interface IDbContext : IDisposable
    {
        /// <summary>
        /// Per the class notes, concurrent calls on the same context are allowed, but
        /// GetValidationErrors, ValidateEntity and Dispose are not.
        /// </summary>
        DbSet<TEntity> Set<TEntity>() where TEntity : class;
        DbSet Set(Type entityType);
        int SaveChanges();
        DbContextConfiguration Configuration { get; }
        Database Database { get; }
    }

    public interface IStorageProvider
    {
        StorageContainer Get();
    }

    public interface IStorageWrapper
    {
        /// <summary>
        /// Returns the context together with the lock object that guards it.
        /// </summary>
        ContextAndLockObject GetDbContext(ContextForEntity entity, StorageAccessType storageAccessType);
        /// <summary>
        /// Takes a context that covers several entity areas at once.
        /// </summary>
        ContextAndLockObject GetDbContext(List<ContextForEntity> entities, StorageAccessType storageAccessType);
        /// <summary>
        /// Every Lock has to be matched by an UnLock with the same entity and access type.
        /// </summary>
        void Lock(ContextForEntity entity, StorageAccessType storageAccessType);
        void UnLock(ContextForEntity entity, StorageAccessType storageAccessType);
    }

    public enum StorageAccessType
    {
        Read,
        Write,
    }

    /// <summary>
    /// Chooses what happens to the database when it is initialised.
    /// </summary>
    public enum InitializationType
    {
        MIGRATE_TO_LATEST,
        /// <summary>
        /// Deletes all stored data.
        /// </summary>
        CLEAR_DATABASE,
        DO_NOTHING
    }
}
