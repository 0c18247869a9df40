using System.Data.Entity;
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using WELVALIA.Core.Users;
using WELVALIA.Core.Servers;
using WELVALIA.Services.Shared;
using System.Security.Cryptography.X509Certificates;
using WELVALIA.Utilities;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Core.Settings;
using WELVALIA.Core.Storage;
using WELVALIA.Core.HardTokens.Storage;
using WELVALIA.Core.Mrk.Storage;
using WELVALIA.Core.Offline.OfflineCacheState.Storage;
using WELVALIA.Core.Licensing;

namespace WELVALIA.Core.Storage.DbContextsOne
{
    /// <summary>
    /// Single-database context for the server engines, with every store as its own set. The DbSet
    /// list must match the migrations, because they are what build the schema.
    /// </summary>
    [DbConfigurationType(typeof(AllDbConfiguration))]
    public abstract class OneDbContextBase : DbContext, IDbContext
    {
        /// <summary>
        /// Name of the Entity Framework migration history table.
        /// </summary>
        public const string SpecialTableName_MigrationHistory = "__MigrationHistory";
        /// <summary>
        /// Name used for a test table.
        /// </summary>
        public const string SpecialTableName_Test = "esetesatesttable";

        public DbSet<DbUserEntry> Users { get; set; }
        public DbSet<DbComponentEntry> Components { get; set; }
        public DbSet<DbHardTokenEntry> HardTokens { get; set; }
        public DbSet<DbMrkEntry> Mrks { get; set; }
        public DbSet<DbOcsEntry> Ocss { get; set; }
        public DbSet<DbCoreSettingsEntry> CoreSettings { get; set; }
        public DbSet<DbRealmEntry> Realms { get; set; }
        public DbSet<RadiusClientEntry> RadiusClients { get; set; }
        public DbSet<IdentityProviderConfigurationEntry> IdentityProviderConfigurations { get; set; }
        public DbSet<InvitationEntry> Invitations { get; set; }
        public DbSet<ApiConsumerEntry> ApiConsumers { get; set; }
        public DbSet<ComponentTypeOptionsEntry> ComponentTypesOptions { get; set; }
        public DbSet<ServerEntry> Servers { get; set; }
        public DbSet<DbInfoEntry> DbInfo { get; set; }

        public OneDbContextBase(string connectionString) : base(connectionString) { }

        /// <summary>
        /// With contextOwnsConnection set to true, disposing the context also closes the passed
        /// connection.
        /// </summary>
        public OneDbContextBase(DbConnection existingConnection, bool contextOwnsConnection) : base(existingConnection, contextOwnsConnection) { }

        ~OneDbContextBase()
        {
            // at least on ADO.NET Sqlite provider: a context that had exception on migration will throw another exception on finealiser
            // don't know why... WORKAROUND: there's nothing potentially dangerous to this in Sqlite and we need the functionality for
            // dispose earlier so that we can enforce it. assume this is not a problem for other providers
            try
            {
                // Exceptions are swallowed because a throw from a finalizer would end the process.
                Dispose();
            }
            catch
            {
            }
        }

        DbContextConfiguration IDbContext.Configuration { get { return base.Configuration; } }

        Database IDbContext.Database { get { return base.Database; } }
    }
}
