/*
 * Entity Framework context for the SQLite file named by
 * ComponentTypesOptionsDatabaseStorageFileName, with a single ComponentTypesOptions set; the
 * connection, file preparation and initialization are handled by SqliteDbContextBase.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class ComponentTypesOptionsDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<ComponentTypeOptionsEntry> ComponentTypesOptions { get; set; }

        public ComponentTypesOptionsDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.ComponentTypesOptionsDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(ComponentTypesOptionsDbContext).Replace("DbContext", string.Empty));

            // The create-if-missing initializer is built from this model, so a new file gets the
            // ComponentTypesOptions table and an existing one is left as it is.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<ComponentTypesOptionsDbContext>(modelBuilder));
        }
    }
}
