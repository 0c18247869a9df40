/*
 * Common base for the per-table SQLite contexts: each one opens its own file, named by the
 * subclass, inside the configured directory, and owns that connection. When the configuration asks
 * for initialization, the constructor first prepares the file if requested and then calls the
 * virtual InitializeDatabase hook.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts 
{
    [DbConfigurationType(typeof(AllDbConfiguration))]
    public class SqliteDbContextBase : DbContext, IDbContext, IDbModelCacheKeyProvider
    {
        /// <summary>
        /// Exposed through IDbModelCacheKeyProvider, so Entity Framework caches the built model
        /// under the configured key.
        /// </summary>
        public string CacheKey { get; private set; }

        public SqliteDbContextBase(SqliteConfiguration sqliteConfig, string fileName) : base(SqliteCommon.CreateConnection(Path.Combine(sqliteConfig.directory, fileName), sqliteConfig.test), true)
        {
            CacheKey = sqliteConfig.modelCacheKey;

            if (sqliteConfig.initialize && sqliteConfig.prepareFile)
            {
                SqliteCommon.PrepareFile(Path.Combine(sqliteConfig.directory, fileName));
            }

            if (sqliteConfig.initialize)
            {
                // Called from the base constructor, so an override runs before the derived class's
                // constructor body.
                InitializeDatabase();
            }
        }

        /// <summary>
        /// Disposes the context, and with it the connection it owns, for any instance that was
        /// never disposed.
        /// </summary>
        ~SqliteDbContextBase()
        {
            try
            {
                Dispose();
            }
            catch
            {
                // An exception escaping a finalizer ends the process, so it is not rethrown here.
            }
        }

        public virtual void InitializeDatabase()
        { }

        /// <summary>
        /// Explicit interface members that hand IDbContext users the base Configuration and
        /// Database.
        /// </summary>
        DbContextConfiguration IDbContext.Configuration { get { return base.Configuration; } }

        Database IDbContext.Database { get { return base.Database; } }
    }
}
