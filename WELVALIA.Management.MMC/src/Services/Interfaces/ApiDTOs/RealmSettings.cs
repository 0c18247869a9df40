/*
 * Configures how a realm is named: automatically, or from explicit FQDN and NetBIOS names used in
 * AD domain naming mode.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class RealmSettings
    {
        [DataMember]
        [Description("Specifies the naming behavior. Possible values: 0 - automatic naming, 1 - AD domain naming.")]
        public RealmNameMode NameMode { get; set; }

        /// <summary>
        /// Both name fields matter only in AD domain naming, and nothing here clears them in
        /// automatic mode.
        /// </summary>
        [DataMember]
        [Description("Fully qualified domain name (for AD domain naming).")]
        public string Name_Fqdn { get; set; }

        [DataMember]
        [Description("NetBIOS name (for AD domain naming).")]
        public string Name_Netbios { get; set; }
    }
}
