/*
 * Configures Entity Framework migrations for the SQL Server context: migrations must be explicit,
 * classes live in Migrations_MsSql, and seeding adds no data.
 */
namespace WELVALIA.Core.Migrations_MsSql
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using WELVALIA.Core.Storage.DbContextsOne;

    internal sealed class Configuration : DbMigrationsConfiguration<MsSqlDbContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            MigrationsDirectory = @"Migrations_MsSql";
        }

        protected override void Seed(MsSqlDbContext context)
        {
        }
    }
}
