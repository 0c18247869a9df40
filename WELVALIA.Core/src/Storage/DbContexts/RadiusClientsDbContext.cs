/*
 * Entity Framework context for the SQLite file named by RadiusClientsDatabaseStorageFileName,
 * holding one RadiusClients set; the connection and initialization are inherited from
 * SqliteDbContextBase.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class RadiusClientsDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<RadiusClientEntry> RadiusClients { get; set; }

        public RadiusClientsDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.RadiusClientsDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(RadiusClientsDbContext).Replace("DbContext", string.Empty));

            // Registered while the model is built; the SQLite.CodeFirst initializer creates the
            // RadiusClients table only for a database that does not exist yet.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<RadiusClientsDbContext>(modelBuilder));
        }
    }
}
