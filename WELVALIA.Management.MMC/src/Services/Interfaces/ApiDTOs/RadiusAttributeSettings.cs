/*
 * Defines one additional RADIUS attribute to send, with its value type and whether Value holds a
 * constant or an Active Directory attribute name.
 */
using System;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class RadiusAttributeSettings
    {
        /// <summary>
        /// Null marks a standard attribute; a number marks a vendor-specific one.
        /// </summary>
        [DataMember]
        [Description("Vendor ID if it is a vendor-specific attribute. Otherwise null.")]
        public Int32? VendorId { get; set; }
        
        [DataMember]
        [Description("Attribute ID.")]
        public int AttributeId { get; set; }
        
        /// <summary>
        /// ValueType and Source are plain ints, so the codes in their descriptions are the only
        /// record of allowed values, and nothing here rejects other numbers.
        /// </summary>
        [DataMember]
        [Description("Type of the value: 0 - String, 1 - Integer, 2 - Bytes, 3 - IPv4 address, 4 - IPv6 prefix, 5 - Interface ID.")]
        public int ValueType { get; set; }
        
        [DataMember]
        [Description("Where to obtain value from: 0 - use constant value, 1 - from Active Directory attribute of the user object.")]
        public int Source { get; set; }

        [DataMember]
        [Description("Constant value or Active Directory attribute name.")]
        public string Value { get; set; }
    }
}
