/*
 * Entity Framework context for SQL Server, built on the shared model of OneDbContextBase and
 * owning the SqlConnection it creates from the connection string. The InitializationType passed in
 * decides what happens at construction: migrating and refreshing DbInfo, clearing the database, or
 * turning initialization off.
 */
using System.Data.SqlClient;
using System.Data.Entity;
using WELVALIA.Core.Migrations_MsSql;

namespace WELVALIA.Core.Storage.DbContextsOne
{
    public class MsSqlDbContext : OneDbContextBase
    {
        public MsSqlDbContext(string dbConnectionString, InitializationType initializationType) : base(new SqlConnection(dbConnectionString), true)
        {
            if(initializationType == InitializationType.MIGRATE_TO_LATEST)
            {
                // The collation fix needs an open connection; the finally block closes it even
                // when the fix throws.
                Database.Connection.Open();
                try
                {
                    DatabasesCommon.AutoFixCollation("mssql", Database.Connection);
                }
                finally
                {
                    Database.Connection.Close();
                }

                // SetInitializer is a static setting per context type, so it also applies to later
                // MsSqlDbContext instances; true makes the migration use this context's
                // connection, and Initialize(true) runs it again even if it already ran.
                Database.SetInitializer(new MigrateDatabaseToLatestVersion<MsSqlDbContext, Configuration>(true));
                Database.Initialize(true);

                // DbInfo is refreshed only after the migration has finished.
                DatabasesCommon.UpdateDbInfo(DbInfo, this);
            }
        
            if (initializationType == InitializationType.CLEAR_DATABASE)
            {
                Database.SetInitializer(new ClearDatabaseInitializer<MsSqlDbContext>("mssql"));
                Database.Initialize(true);
            }

            if (initializationType == InitializationType.DO_NOTHING)
            {
                // A null initializer stops Entity Framework from creating or checking the database
                // for this type.
                Database.SetInitializer<MsSqlDbContext>(null);
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema(DatabasesCommon.GetSchemaName("mssql"));

            base.OnModelCreating(modelBuilder);
        }
    }
}    
