/*
 * Entity Framework context for PostgreSQL over an NpgsqlConnection it owns, sharing the model of
 * OneDbContextBase under the schema DatabasesCommon gives for "postgresql". The InitializationType
 * chooses between migrating and refreshing DbInfo, clearing, or disabling initialization.
 */
using System.Data.Entity;
using Npgsql;
using WELVALIA.Core.Migrations_PostgreSql;

namespace WELVALIA.Core.Storage.DbContextsOne
{
    public class PostgreSqlDbContext : OneDbContextBase
    {
        public PostgreSqlDbContext(string dbConnectionString, InitializationType initializationType) : base(new NpgsqlConnection(dbConnectionString), true)
        {
            if(initializationType == InitializationType.MIGRATE_TO_LATEST)
            {
                // The initializer setting is static per context type; true runs the migration on
                // this context's connection, and Initialize(true) runs it even if it already ran.
                Database.SetInitializer(new MigrateDatabaseToLatestVersion<PostgreSqlDbContext, Configuration>(true));
                Database.Initialize(true);

                DatabasesCommon.UpdateDbInfo(DbInfo, this);
            }

            if (initializationType == InitializationType.CLEAR_DATABASE)
            {
                Database.SetInitializer(new ClearDatabaseInitializer<PostgreSqlDbContext>("postgresql"));
                Database.Initialize(true);
            }

            if (initializationType == InitializationType.DO_NOTHING)
            {
                // With a null initializer, Entity Framework neither creates nor checks this
                // database.
                Database.SetInitializer<PostgreSqlDbContext>(null);
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema(DatabasesCommon.GetSchemaName("postgresql"));
            
            base.OnModelCreating(modelBuilder);
        }
    }
}
