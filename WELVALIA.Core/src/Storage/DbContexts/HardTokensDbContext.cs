/*
 * Entity Framework context over the SQLite file named by HardTokensDatabaseStorageFileName,
 * exposing the HardTokens set; file and connection handling live in SqliteDbContextBase.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class HardTokensDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<DbHardTokenEntry> HardTokens { get; set; }

        public HardTokensDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.HardTokensDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(HardTokensDbContext).Replace("DbContext", string.Empty));

            // The model-based initializer creates the table only if the database is missing;
            // existing files are left as they are.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<HardTokensDbContext>(modelBuilder));
        }
    }
}
