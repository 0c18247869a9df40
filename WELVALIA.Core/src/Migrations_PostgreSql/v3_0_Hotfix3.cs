/*
 * Adds a nullable text Settings column to public.Realms; Down drops it, discarding any values
 * stored there.
 */
namespace WELVALIA.Core.Migrations_PostgreSql
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v3_0_Hotfix3 : DbMigration
    {
        public override void Up()
        {
            AddColumn("public.Realms", "Settings", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("public.Realms", "Settings");
        }
    }
}
