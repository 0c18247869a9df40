using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class UsersDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<DbUserEntry> Users { get; set; }

        public UsersDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.UsersDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(UsersDbContext).Replace("DbContext", string.Empty));

            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<UsersDbContext>(modelBuilder));
        }
    }
}
