/*
 * Entity Framework context for the SQLite file named by OcssDatabaseStorageFileName, exposing the
 * Ocss set; SqliteDbContextBase handles the file and its initialization.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class OcssDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<DbOcsEntry> Ocss { get; set; }

        public OcssDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.OcssDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(OcssDbContext).Replace("DbContext", string.Empty));

            // The create-if-missing initializer builds the table from this model only when the
            // database does not exist yet.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<OcssDbContext>(modelBuilder));
        }
    }
}
