/*
 * Entity Framework context over the SQLite file named by MrksDatabaseStorageFileName, with one
 * Mrks set; connection and initialization come from SqliteDbContextBase.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class MrksDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<DbMrkEntry> Mrks { get; set; }

        public MrksDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.MrksDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(MrksDbContext).Replace("DbContext", string.Empty));

            // Creates the table from this model only if the database does not exist; the log line
            // reads "Initializing database Mrks".
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<MrksDbContext>(modelBuilder));
        }
    }
}
