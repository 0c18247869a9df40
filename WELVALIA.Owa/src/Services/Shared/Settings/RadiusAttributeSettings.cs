/*
 * Data holder for one RADIUS attribute entry, kept per server in RadiusServerSettings.Attributes
 * and serialised to JSON with it.
 */
using System;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Settings
{
    public class RadiusAttributeSettings
    {
        public RadiusAttributeSettings()
        {
        }

        public RadiusAttributeSettings(string venId, string attId, string att, string attType, int en, int cat, string val) {
            VendorId = venId;
            AttributeId = attId;
            Attribute = att;
            AttrType = attType;
            Enabled = en;
            AttrCategory = cat;
            Value = val;
        }

        /// <summary>
        /// Compared as a string with the vendor ID passed to
        /// RadiusSettings.EnabledCheckAttributesByVendorID.
        /// </summary>
        public string VendorId { get; set; } 
        public string AttributeId { get; set; } 
        /// <summary>
        /// Attribute is the name of the attribute
        /// </summary>
        public string Attribute { get; set; }
        public string AttrType { get; set; }
        /// <summary>
        /// That lookup keeps only entries with category 0 and Enabled equal to 1.
        /// </summary>
        public int AttrCategory { get; set; }
        /// <summary>
        /// Possible values for Enabled (0 = Disabled, 1 = Enabled)
        /// </summary>
        public int Enabled { get; set; }
        public string Value { get; set; } 
    }
}
