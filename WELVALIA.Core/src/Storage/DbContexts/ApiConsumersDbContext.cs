/*
 * Entity Framework context for the SQLite file named by ApiConsumersDatabaseStorageFileName,
 * holding one ApiConsumers set; the connection, file preparation and initialization come from
 * SqliteDbContextBase.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class ApiConsumersDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<ApiConsumerEntry> ApiConsumers { get; set; }

        public ApiConsumersDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.ApiConsumersDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(ApiConsumersDbContext).Replace("DbContext", string.Empty));

            // Runs when the model is built, after logging "Initializing database ApiConsumers";
            // the SQLite.CodeFirst initializer creates the tables from this model only if the
            // database does not exist yet.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<ApiConsumersDbContext>(modelBuilder));
        }
    }
}
