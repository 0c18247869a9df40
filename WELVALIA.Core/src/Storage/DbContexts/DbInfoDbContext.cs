/*
 * Entity Framework context for the SQLite file named by DbInfoDatabaseStorageFileName, holding the
 * DbInfo set, which the constructor refreshes through DatabasesCommon when the configuration asks
 * for initialization.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class DbInfoDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<DbInfoEntry> DbInfo { get; set; }

        public DbInfoDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.DbInfoDatabaseStorageFileName)
        {
            if (sqliteConfig.initialize)
            {
                // Runs after the base constructor, so the connection already exists and the base
                // InitializeDatabase hook has already run.
                DatabasesCommon.UpdateDbInfo(DbInfo, this);
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(DbInfoDbContext).Replace("DbContext", string.Empty));

            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<DbInfoDbContext>(modelBuilder));
        }
    }
}
