namespace WELVALIA.Core.Migrations_PostgreSql
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class InitialCreate : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(InitialCreate));
        
        string IMigrationMetadata.Id
        {
            get { return "201912031224110_InitialCreate"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "public.ApiConsumers",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ApiUsername = c.String(maxLength: 255),
                        ApiPassword = c.String(),
                        Disabled = c.Int(nullable: false),
                        Type = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ApiUsername)
                .Index(t => new { t.Type, t.ApiUsername }, name: "IX_ApiConsumers_Type_ApiUsername", unique: true)
                .Index(t => t.Type);
            
            CreateTable(
                "public.Components",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ComponentId = c.String(maxLength: 255),
                        ComponentType = c.String(maxLength: 64),
                        Config = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ComponentId)
                .Index(t => new { t.ComponentId, t.ComponentType }, name: "IX_Components_ComponentId_ComponentType", unique: true)
                .Index(t => t.ComponentType);
            
            CreateTable(
                "public.ComponentTypesOptions",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ComponentType = c.String(maxLength: 64),
                        Options = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ComponentType, unique: true);
            
            CreateTable(
                "public.CoreSettings",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Key = c.String(maxLength: 255),
                        Value = c.String(maxLength: 255),
                        Scope = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Scope)
                .Index(t => new { t.Key, t.Scope }, name: "IX_CoreSettings_Key_Scope", unique: true)
                .Index(t => t.Key);
            
            CreateTable(
                "public.DbInfo",
                c => new
                    {
                        Name = c.String(nullable: false, maxLength: 255),
                        Value = c.String(),
                        ClassName = c.String(),
                    })
                .PrimaryKey(t => t.Name)
                .Index(t => t.Name, unique: true);
            
            CreateTable(
                "public.HardTokens",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        SerialNumber = c.String(maxLength: 255),
                        Xml = c.String(),
                        SettingsXml = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.SerialNumber, unique: true);
            
            CreateTable(
                "public.IdentityProviderConfigurations",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ServerId = c.String(maxLength: 255),
                        ConfigurationId = c.String(maxLength: 255),
                        Configuration = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ConfigurationId)
                .Index(t => new { t.ServerId, t.ConfigurationId }, name: "IX_IdentityProviderConf_ServerId_ConfigurationId", unique: true)
                .Index(t => t.ServerId);
            
            CreateTable(
                "public.Invitations",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(maxLength: 255),
                        Xml = c.String(),
                        Data = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Name, unique: true);
            
            CreateTable(
                "public.Mrks",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        UserName = c.String(maxLength: 255),
                        UserRealm = c.String(maxLength: 255),
                        ComponentId = c.String(maxLength: 255),
                        ComponentType = c.String(maxLength: 64),
                        Reply = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.UserName)
                .Index(t => new { t.UserName, t.UserRealm, t.ComponentId, t.ComponentType }, name: "IX_Mrks_Unique", unique: true)
                .Index(t => t.UserRealm);
            
            CreateTable(
                "public.Ocss",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        UserName = c.String(maxLength: 255),
                        UserRealm = c.String(maxLength: 255),
                        ComponentId = c.String(maxLength: 255),
                        ComponentType = c.String(maxLength: 64),
                        Reply = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.UserName)
                .Index(t => new { t.UserName, t.UserRealm, t.ComponentId, t.ComponentType }, name: "IX_Ocss_Unique", unique: true)
                .Index(t => t.UserRealm);
            
            CreateTable(
                "public.RadiusClients",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ServerId = c.String(maxLength: 255),
                        ClientId = c.String(maxLength: 255),
                        Config = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ClientId)
                .Index(t => new { t.ServerId, t.ClientId }, name: "IX_RadiusClients_ServerId_ClientId", unique: true)
                .Index(t => t.ServerId);
            
            CreateTable(
                "public.Realms",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        KeyId = c.String(maxLength: 255),
                        KeyType = c.String(maxLength: 255),
                        Name = c.String(),
                        Accessibility = c.Int(nullable: false),
                        NormalizedName = c.String(),
                        Type = c.String(),
                        Disabled = c.Int(nullable: false),
                        PublicKey = c.String(),
                        PrivateKey = c.String(),
                        Certificate = c.String(),
                        Version = c.Int(nullable: false),
                        KeyExpiration = c.DateTime(nullable: false),
                        Config = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.KeyId)
                .Index(t => new { t.KeyId, t.KeyType }, name: "IX_Realms_KeyId_KeyType", unique: true)
                .Index(t => t.KeyType);
            
            CreateTable(
                "public.Servers",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(maxLength: 255),
                        Data = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Name, unique: true);
            
            CreateTable(
                "public.Users",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(),
                        Realm = c.String(maxLength: 255),
                        Guid = c.String(nullable: false, maxLength: 255),
                        NormalizedName = c.String(nullable: false, maxLength: 255),
                        Otp = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Realm)
                .Index(t => new { t.NormalizedName, t.Realm }, name: "IX_Users_NormalizedName_Realm", unique: true)
                .Index(t => t.NormalizedName)
                .Index(t => t.Guid, unique: true);
            
        }
        
        public override void Down()
        {
            DropIndex("public.Users", new[] { "Guid" });
            DropIndex("public.Users", new[] { "NormalizedName" });
            DropIndex("public.Users", "IX_Users_NormalizedName_Realm");
            DropIndex("public.Users", new[] { "Realm" });
            DropIndex("public.Servers", new[] { "Name" });
            DropIndex("public.Realms", new[] { "KeyType" });
            DropIndex("public.Realms", "IX_Realms_KeyId_KeyType");
            DropIndex("public.Realms", new[] { "KeyId" });
            DropIndex("public.RadiusClients", new[] { "ServerId" });
            DropIndex("public.RadiusClients", "IX_RadiusClients_ServerId_ClientId");
            DropIndex("public.RadiusClients", new[] { "ClientId" });
            DropIndex("public.Ocss", new[] { "UserRealm" });
            DropIndex("public.Ocss", "IX_Ocss_Unique");
            DropIndex("public.Ocss", new[] { "UserName" });
            DropIndex("public.Mrks", new[] { "UserRealm" });
            DropIndex("public.Mrks", "IX_Mrks_Unique");
            DropIndex("public.Mrks", new[] { "UserName" });
            DropIndex("public.Invitations", new[] { "Name" });
            DropIndex("public.IdentityProviderConfigurations", new[] { "ServerId" });
            DropIndex("public.IdentityProviderConfigurations", "IX_IdentityProviderConf_ServerId_ConfigurationId");
            DropIndex("public.IdentityProviderConfigurations", new[] { "ConfigurationId" });
            DropIndex("public.HardTokens", new[] { "SerialNumber" });
            DropIndex("public.DbInfo", new[] { "Name" });
            DropIndex("public.CoreSettings", new[] { "Key" });
            DropIndex("public.CoreSettings", "IX_CoreSettings_Key_Scope");
            DropIndex("public.CoreSettings", new[] { "Scope" });
            DropIndex("public.ComponentTypesOptions", new[] { "ComponentType" });
            DropIndex("public.Components", new[] { "ComponentType" });
            DropIndex("public.Components", "IX_Components_ComponentId_ComponentType");
            DropIndex("public.Components", new[] { "ComponentId" });
            DropIndex("public.ApiConsumers", new[] { "Type" });
            DropIndex("public.ApiConsumers", "IX_ApiConsumers_Type_ApiUsername");
            DropIndex("public.ApiConsumers", new[] { "ApiUsername" });
            DropTable("public.Users");
            DropTable("public.Servers");
            DropTable("public.Realms");
            DropTable("public.RadiusClients");
            DropTable("public.Ocss");
            DropTable("public.Mrks");
            DropTable("public.Invitations");
            DropTable("public.IdentityProviderConfigurations");
            DropTable("public.HardTokens");
            DropTable("public.DbInfo");
            DropTable("public.CoreSettings");
            DropTable("public.ComponentTypesOptions");
            DropTable("public.Components");
            DropTable("public.ApiConsumers");
        }
    }
}
