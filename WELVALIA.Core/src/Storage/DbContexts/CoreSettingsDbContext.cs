/*
 * Entity Framework context for the SQLite file named by CoreSettingsDatabaseStorageFileName, with
 * one CoreSettings set; opening and initialization are inherited from SqliteDbContextBase.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class CoreSettingsDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<DbCoreSettingsEntry> CoreSettings { get; set; }

        public CoreSettingsDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.CoreSettingsDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(CoreSettingsDbContext).Replace("DbContext", string.Empty));

            // Called while the model is built; the SQLite.CodeFirst initializer creates the
            // CoreSettings table from this model only for a database that does not exist yet.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<CoreSettingsDbContext>(modelBuilder));
        }
    }
}
