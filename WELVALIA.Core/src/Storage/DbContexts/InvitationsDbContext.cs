/*
 * Entity Framework context for the SQLite file named by InvitationsDatabaseStorageFileName,
 * holding the Invitations set; SqliteDbContextBase opens the file and runs any initialization it
 * is asked for.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    public class InvitationsDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<InvitationEntry> Invitations { get; set; }

        public InvitationsDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.InvitationsDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(InvitationsDbContext).Replace("DbContext", string.Empty));

            // Registers the SQLite.CodeFirst initializer built from this model, which creates the
            // Invitations table only when the database does not exist yet.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<InvitationsDbContext>(modelBuilder));
        }
    }
}
