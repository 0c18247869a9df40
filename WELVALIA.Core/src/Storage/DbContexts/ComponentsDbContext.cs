/*
 * Entity Framework context over the SQLite file named by ComponentsDatabaseStorageFileName,
 * exposing the Components set; SqliteDbContextBase opens the file and runs any initialization.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class ComponentsDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<DbComponentEntry> Components { get; set; }    

        public ComponentsDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.ComponentsDatabaseStorageFileName) {                }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(ComponentsDbContext).Replace("DbContext", string.Empty));

            // The model-based initializer builds the table only when the database does not exist
            // yet; the log line above reads "Initializing database Components".
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<ComponentsDbContext>(modelBuilder));
        }
    }
}
