/*
 * Internal Entity Framework context, visible only inside this assembly, for the SQLite file named
 * by IdentityProviderConfigurationsDatabaseStorageFileName, with one
 * IdentityProviderConfigurationEntries set; the connection and initialization come from
 * SqliteDbContextBase.
 */
using System.Data.Entity;
using WELVALIA.Constants;
using NLog;
using SQLite.CodeFirst;

namespace WELVALIA.Core.Storage.DbContexts
{
    internal class IdentityProviderConfigurationsDbContext : SqliteDbContextBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DbSet<IdentityProviderConfigurationEntry> IdentityProviderConfigurationEntries { get; set; }

        public IdentityProviderConfigurationsDbContext(SqliteConfiguration sqliteConfig) : base(sqliteConfig, WELVALIAConstants.IdentityProviderConfigurationsDatabaseStorageFileName) { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            Logger.Trace("Initializing database " + nameof(IdentityProviderConfigurationsDbContext).Replace("DbContext", string.Empty));

            // Log text here is "Initializing database IdentityProviderConfigurations"; the
            // initializer creates the table from this model only when the database does not exist.
            Database.SetInitializer(new SqliteCreateDatabaseIfNotExists<IdentityProviderConfigurationsDbContext>(modelBuilder));
        }
    }
}
