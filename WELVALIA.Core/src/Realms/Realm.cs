namespace WELVALIA.Core.Realms
{
    using System.Collections.Generic;

    using WELVALIA.Services.Interfaces.ApiDTOs;
    using WELVALIA.Services.Interfaces.DTOs;
    using WELVALIA.Utilities.Realms;

    /// <summary>
    /// Pairs a realm with its sync options.
    /// </summary>
    public class RealmWithSyncOptions
    {
        public Realm Realm { get; set; }

        public RealmSyncOptions SyncOptions { get; set; }
    }

    public class Realm
    {
        public RealmKey Key { get; set; }

        public string Name { get; set; }

        public int NameSuffix { get; set; }

        public RealmSettingsSerializable Settings { get; set; } = new RealmSettingsSerializable();

        //reference data type, return copy in wcf methods!
        public IEnumerable<OrganizationalUnit> OrganizationalUnits { get; set; } = new List<OrganizationalUnit>();

        public string Category { get; set; }

        /// <summary>
        /// The copy shares Settings with the original, and it sets OrganizationalUnits to null
        /// instead of an empty list.
        /// </summary>
        public Realm Copy_NoOrganizationalUnits()
        {
            return new Realm()
            {
                Key = this.Key,
                Name = this.Name,
                NameSuffix = this.NameSuffix,
                Category = this.Category,
                OrganizationalUnits = null, //if null is serialized, its made by default ctor on the client side
                Settings = this.Settings, //strucutre is expected to be immutable, reference copy
            };
        }
    }

    /// <summary>
    /// A serializable class that contains settings specific for a realm.
    /// </summary>
    public class RealmSettingsSerializable
    {
        public RealmNameMode NameMode { get; set; }

        public string Name_Fqdn { get; set; }

        public string Name_Netbios { get; set; }
    }
}
