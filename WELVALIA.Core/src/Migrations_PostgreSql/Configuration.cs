/*
 * Configures Entity Framework migrations for the PostgreSQL context, scaffolding into
 * Migrations_PostgreSql and seeding no data.
 */
using System.Data.Entity.Migrations;
using WELVALIA.Core.Storage.DbContextsOne;

namespace WELVALIA.Core.Migrations_PostgreSql
{
    internal sealed class Configuration : DbMigrationsConfiguration<PostgreSqlDbContext>
    {
        public Configuration()
        {
            // Schema changes come only from explicit migration classes.
            AutomaticMigrationsEnabled = false;
            MigrationsDirectory = "Migrations_PostgreSql";
        }

        protected override void Seed(PostgreSqlDbContext context)
        {
        }
    }
}
