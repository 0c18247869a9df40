/*
 * Data holder for one RADIUS attribute entry of a server. The parameterless constructor serves
 * JSON deserialization, and the other constructor copies its arguments positionally into the
 * properties.
 */
namespace WELVALIA.Services.Shared.Settings
{
    public class RadiusAttributeSettings
    {
        public RadiusAttributeSettings()
        {
        }

        public RadiusAttributeSettings(string venId, string attId, string att, string attType, int en, int cat, string val)
        {
            VendorId = venId;
            AttributeId = attId;
            Attribute = att;
            AttrType = attType;
            Enabled = en;
            AttrCategory = cat;
            Value = val;
        }

        public string VendorId { get; set; }
        public string AttributeId { get; set; }
        public string Attribute { get; set; }
        public string AttrType { get; set; }
        /// <summary>
        /// RadiusSettings.EnabledCheckAttributesByVendorID selects entries whose Enabled is 1 and
        /// whose AttrCategory is 0.
        /// </summary>
        public int AttrCategory { get; set; }
        public int Enabled { get; set; }
        public string Value { get; set; }
    }
}
