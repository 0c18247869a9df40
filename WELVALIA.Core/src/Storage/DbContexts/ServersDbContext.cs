/*
 * Entity Framework context over the SQLite file named by ServersDatabaseStorageFileName, exposing
 * one Servers set; the file and connection are handled by SqliteDbContextBase.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class ServersDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<ServerEntry> Servers { get; set; }

        public ServersDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.ServersDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(ServersDbContext).Replace("DbContext", string.Empty));

            // The initializer built from this model creates the Servers table only if the database
            // does not exist yet.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<ServersDbContext>(modelBuilder));
        }
    }
}
