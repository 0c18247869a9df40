/*
 * Entity Framework context for the SQLite file holding the Realms set. When the configuration asks
 * for initialization, the base constructor calls InitializeDatabase, which probes the table with a
 * query and, if SQLite reports an error about the Settings column, adds that column with a raw
 * ALTER TABLE before the context is used.
 */
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.SQLite;
using System.Linq;
using WELVALIA.Constants;
using WELVALIA.Core.Realms.Storage;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class RealmsDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<DbRealmEntry> Realms { get; set; }

        public RealmsDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.RealmsDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(RealmsDbContext).Replace("DbContext", string.Empty));

            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<RealmsDbContext>(modelBuilder));
        }

        /// <summary>
        /// Called from the SqliteDbContextBase constructor only when initialization is requested;
        /// the DbSet properties are already assigned at that point by the DbContext constructor.
        /// </summary>
        public override void InitializeDatabase()
        {
            AddColumns();
        }

        private void AddColumns()
        {
            try
            {
                // The query is only a probe; its result is discarded and only whether it throws
                // matters.
                Realms.FirstOrDefault();
            }
            catch (EntityCommandExecutionException e)
            {
                // Only a SQLite error whose message mentions Settings is handled; every other
                // failure, including a non-SQLite inner exception, is rethrown unchanged.
                if (e.InnerException?.GetType() == typeof(SQLiteException) && e.InnerException.Message.Contains("Settings"))
                {
                    SQLiteCommand command = new SQLiteCommand("ALTER TABLE Realms ADD COLUMN [Settings] nvarchar", (SQLiteConnection)Database.Connection);
                    // The raw command needs the connection open; it is closed again right after,
                    // so Entity Framework gets it back in the closed state.
                    Database.Connection.Open();
                    command.ExecuteNonQuery();
                    Database.Connection.Close();
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
