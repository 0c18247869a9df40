/*
 * Defines the first Entity Framework 6 migration for SQL Server. Up builds fourteen tables that
 * have no foreign keys between them, and Down removes every index and table again. Each table uses
 * a database-generated long identity key, except DbInfo, which is keyed by a caller-supplied name.
 * Every indexed column is either an int or a string with a length limit. Unbounded strings hold
 * free-form payloads such as Data, Claims or Options. Composite unique indexes carry explicit
 * names, and Down must repeat those names exactly to drop them.
 */
namespace WELVALIA.Core.Migrations_MsSql
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        /// <summary>
        /// Each chained Index call adds a separate index. An unnamed single-column index gets EF's
        /// default name IX_&lt;column&gt;, so the ApiUsername index becomes IX_ApiUsername. Because
        /// no table references another, the creation order is not constrained by keys.
        /// </summary>
        public override void Up()
        {
            // The unique pair (Type, ApiUsername) lets a username exist once per Type. For
            // example, "svc" with Type 1 and "svc" with Type 2 both insert, but a second "svc"
            // with Type 1 fails with a duplicate-key error. ApiPassword and Claims are unbounded
            // and not indexed.
            CreateTable(
                "dbo.ApiConsumers",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ApiUsername = c.String(maxLength: 255),
                        ApiPassword = c.String(),
                        Type = c.Int(nullable: false),
                        Claims = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ApiUsername)
                .Index(t => new { t.Type, t.ApiUsername }, unique: true, name: "IX_ApiConsumers_Type_ApiUsername")
                .Index(t => t.Type);
            
            // ComponentType is capped at 64 characters, the same limit that Mrks and Ocss use for
            // their ComponentType column. The unique pair (ComponentId, ComponentType) lets one id
            // be reused across different types.
            CreateTable(
                "dbo.Components",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ComponentId = c.String(maxLength: 255),
                        ComponentType = c.String(maxLength: 64),
                        Data = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ComponentId)
                .Index(t => new { t.ComponentId, t.ComponentType }, unique: true, name: "IX_Components_ComponentId_ComponentType")
                .Index(t => t.ComponentType);
            
            // There is one Options row per ComponentType. SQL Server's unique index treats NULLs
            // as equal, so at most one row may have a null ComponentType.
            CreateTable(
                "dbo.ComponentTypesOptions",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ComponentType = c.String(maxLength: 64),
                        Options = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ComponentType, unique: true);
            
            // Settings are unique by Key within Scope, so the same key can appear in many scopes.
            // Separate single-column indexes on Scope and Key serve lookups by either column
            // alone.
            CreateTable(
                "dbo.CoreSettings",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Scope = c.String(maxLength: 255),
                        Key = c.String(maxLength: 255),
                        Value = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Scope)
                .Index(t => new { t.Key, t.Scope }, unique: true, name: "IX_CoreSettings_Key_Scope")
                .Index(t => t.Key);
            
            // DbInfo has no identity column: Name is the primary key and must be supplied and
            // non-null. DbVersion and LastUpdate are stored as unbounded strings, not as typed
            // values.
            CreateTable(
                "dbo.DbInfo",
                c => new
                    {
                        Name = c.String(nullable: false, maxLength: 255),
                        DbVersion = c.String(),
                        LastUpdate = c.String(),
                    })
                .PrimaryKey(t => t.Name)
                .Index(t => t.Name, unique: true);
            
            // SerialNumber is unique, so inserting a second token with the same serial fails. The
            // column is nullable, but only one row may have a null serial.
            CreateTable(
                "dbo.HardTokens",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        SerialNumber = c.String(maxLength: 255),
                        SharedKey = c.String(),
                        HashedSharedKey = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.SerialNumber, unique: true);
            
            // A configuration id is unique per ServerId. The index name shortens the table name so
            // that it stays readable.
            CreateTable(
                "dbo.IdentityProviderConfigurations",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ServerId = c.String(maxLength: 255),
                        ConfigurationId = c.String(maxLength: 255),
                        ConfigurationData = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ConfigurationId)
                .Index(t => new { t.ServerId, t.ConfigurationId }, unique: true, name: "IX_IdentityProviderConf_ServerId_ConfigurationId")
                .Index(t => t.ServerId);
            
            // Invitation Name is unique. The link and the security configuration are free-form
            // unbounded text.
            CreateTable(
                "dbo.Invitations",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(maxLength: 255),
                        InvitationLink = c.String(),
                        SecurityConfig = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Name, unique: true);
            
            // Mrks allows one row per combination of user name, realm, component id and component
            // type. For example, user "a" in realm "r" can hold component "c" of type "t" only
            // once, while the same component under realm "r2" is a separate row.
            CreateTable(
                "dbo.Mrks",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        UserName = c.String(maxLength: 255),
                        UserRealm = c.String(maxLength: 255),
                        ComponentId = c.String(maxLength: 255),
                        ComponentType = c.String(maxLength: 64),
                        Claims = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.UserName)
                .Index(t => new { t.UserName, t.UserRealm, t.ComponentId, t.ComponentType }, unique: true, name: "IX_Mrks_Unique")
                .Index(t => t.UserRealm);
            
            // Ocss mirrors Mrks column for column. It has its own unique index name,
            // IX_Ocss_Unique, which Down drops by that name.
            CreateTable(
                "dbo.Ocss",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        UserName = c.String(maxLength: 255),
                        UserRealm = c.String(maxLength: 255),
                        ComponentId = c.String(maxLength: 255),
                        ComponentType = c.String(maxLength: 64),
                        Claims = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.UserName)
                .Index(t => new { t.UserName, t.UserRealm, t.ComponentId, t.ComponentType }, unique: true, name: "IX_Ocss_Unique")
                .Index(t => t.UserRealm);
            
            // ClientId is unique per ServerId, so the same client id under two servers is stored
            // as two rows.
            CreateTable(
                "dbo.RadiusClients",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ServerId = c.String(maxLength: 255),
                        ClientId = c.String(maxLength: 255),
                        Data = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ClientId)
                .Index(t => new { t.ServerId, t.ClientId }, unique: true, name: "IX_RadiusClients_ServerId_ClientId")
                .Index(t => t.ServerId);
            
            // The pair (KeyId, KeyType) is unique. KeyType, Flags and Version are non-null ints,
            // so every insert needs a value for each. By EF6 default, Created maps to SQL Server
            // datetime, which accepts only dates from 1753 onward, so a default DateTime value
            // fails on insert. ServerId has a length limit but no index.
            CreateTable(
                "dbo.Realms",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ServerId = c.String(maxLength: 255),
                        KeyId = c.String(maxLength: 255),
                        OrganizationName = c.String(),
                        KeyType = c.Int(nullable: false),
                        Fullname = c.String(),
                        Email = c.String(),
                        Flags = c.Int(nullable: false),
                        SharedKey = c.String(),
                        Certificate = c.String(),
                        PrivateKey = c.String(),
                        Version = c.Int(nullable: false),
                        Created = c.DateTime(nullable: false),
                        Data = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.KeyId)
                .Index(t => new { t.KeyId, t.KeyType }, unique: true, name: "IX_Realms_KeyId_KeyType")
                .Index(t => t.KeyType);
            
            // Server Name is unique, and all other server data lives in the unbounded Data column.
            CreateTable(
                "dbo.Servers",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(maxLength: 255),
                        Data = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Name, unique: true);
            
            // Realm and Guid are required. Guid is unique across all realms, while NormalizedName
            // is unique only within a realm, so "alice" may exist in both "r1" and "r2". Name is
            // unbounded and unindexed, so only NormalizedName can serve indexed name lookups.
            CreateTable(
                "dbo.Users",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(),
                        NormalizedName = c.String(maxLength: 255),
                        Realm = c.String(maxLength: 255, nullable: false),
                        Guid = c.String(maxLength: 255, nullable: false),
                        Data = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Realm)
                .Index(t => new { t.NormalizedName, t.Realm }, unique: true, name: "IX_Users_NormalizedName_Realm")
                .Index(t => t.NormalizedName)
                .Index(t => t.Guid, unique: true);
            
        }
        
        /// <summary>
        /// Down reverses Up: it drops all thirty-three indexes first, then the fourteen tables,
        /// each in the reverse of its creation order.
        /// </summary>
        public override void Down()
        {
            // Passing a column array makes EF derive the index name IX_<columns>, here IX_Guid,
            // which must match the default name that Up produced. Renaming an indexed column in Up
            // without changing it here breaks the rollback.
            DropIndex("dbo.Users", new[] { "Guid" });
            DropIndex("dbo.Users", new[] { "NormalizedName" });
            // Composite indexes were created with explicit names, so they are dropped by the same
            // string. Each name here must stay identical to its counterpart in Up.
            DropIndex("dbo.Users", "IX_Users_NormalizedName_Realm");
            DropIndex("dbo.Users", new[] { "Realm" });
            DropIndex("dbo.Servers", new[] { "Name" });
            DropIndex("dbo.Realms", new[] { "KeyType" });
            DropIndex("dbo.Realms", "IX_Realms_KeyId_KeyType");
            DropIndex("dbo.Realms", new[] { "KeyId" });
            DropIndex("dbo.RadiusClients", new[] { "ServerId" });
            DropIndex("dbo.RadiusClients", "IX_RadiusClients_ServerId_ClientId");
            DropIndex("dbo.RadiusClients", new[] { "ClientId" });
            DropIndex("dbo.Ocss", new[] { "UserRealm" });
            DropIndex("dbo.Ocss", "IX_Ocss_Unique");
            DropIndex("dbo.Ocss", new[] { "UserName" });
            DropIndex("dbo.Mrks", new[] { "UserRealm" });
            DropIndex("dbo.Mrks", "IX_Mrks_Unique");
            DropIndex("dbo.Mrks", new[] { "UserName" });
            DropIndex("dbo.Invitations", new[] { "Name" });
            DropIndex("dbo.IdentityProviderConfigurations", new[] { "ServerId" });
            DropIndex("dbo.IdentityProviderConfigurations", "IX_IdentityProviderConf_ServerId_ConfigurationId");
            DropIndex("dbo.IdentityProviderConfigurations", new[] { "ConfigurationId" });
            DropIndex("dbo.HardTokens", new[] { "SerialNumber" });
            DropIndex("dbo.DbInfo", new[] { "Name" });
            DropIndex("dbo.CoreSettings", new[] { "Key" });
            DropIndex("dbo.CoreSettings", "IX_CoreSettings_Key_Scope");
            DropIndex("dbo.CoreSettings", new[] { "Scope" });
            DropIndex("dbo.ComponentTypesOptions", new[] { "ComponentType" });
            DropIndex("dbo.Components", new[] { "ComponentType" });
            DropIndex("dbo.Components", "IX_Components_ComponentId_ComponentType");
            DropIndex("dbo.Components", new[] { "ComponentId" });
            DropIndex("dbo.ApiConsumers", new[] { "Type" });
            DropIndex("dbo.ApiConsumers", "IX_ApiConsumers_Type_ApiUsername");
            DropIndex("dbo.ApiConsumers", new[] { "ApiUsername" });
            // No table references another, so this drop order has no key dependency to respect; it
            // simply mirrors Up in reverse.
            DropTable("dbo.Users");
            DropTable("dbo.Servers");
            DropTable("dbo.Realms");
            DropTable("dbo.RadiusClients");
            DropTable("dbo.Ocss");
            DropTable("dbo.Mrks");
            DropTable("dbo.Invitations");
            DropTable("dbo.IdentityProviderConfigurations");
            DropTable("dbo.HardTokens");
            DropTable("dbo.DbInfo");
            DropTable("dbo.CoreSettings");
            DropTable("dbo.ComponentTypesOptions");
            DropTable("dbo.Components");
            DropTable("dbo.ApiConsumers");
        }
    }
}
