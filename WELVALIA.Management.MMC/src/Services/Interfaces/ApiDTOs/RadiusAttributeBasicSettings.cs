/*
 * Identifies a RADIUS attribute by type, vendor and attribute number without any value, as listed
 * in RadiusClientSettings.AttributesInRequest.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class RadiusAttributeBasicSettings
    {
        [DataMember]
        [Description("Type of attribute.")]
        public RadiusAttributeTypes AttributeType { get; set; }
        
        /// <summary>
        /// Non-nullable, unlike RadiusAttributeSettings.VendorId, so an unset vendor arrives as
        /// zero.
        /// </summary>
        [DataMember]
        [Description("Vendor ID.")]
        public int VendorId { get; set; }

        [DataMember]
        [Description("Attribute ID.")]
        public int AttributeId { get; set; }
    }
}
