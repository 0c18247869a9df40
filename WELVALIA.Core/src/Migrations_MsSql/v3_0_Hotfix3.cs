/*
 * Upgrade adds a nullable text column Settings to dbo.Realms; downgrade drops it, losing its data.
 */
namespace WELVALIA.Core.Migrations_MsSql
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v3_0_Hotfix3 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Realms", "Settings", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Realms", "Settings");
        }
    }
}
