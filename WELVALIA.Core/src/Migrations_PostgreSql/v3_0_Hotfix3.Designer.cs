namespace WELVALIA.Core.Migrations_PostgreSql
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class v3_0_Hotfix3 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v3_0_Hotfix3));
        
        string IMigrationMetadata.Id
        {
            get { return "202011200631062_v3_0_Hotfix3"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
