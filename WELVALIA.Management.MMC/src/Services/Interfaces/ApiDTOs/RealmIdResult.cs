/*
 * Returns a realm found by a lookup: its ID, display name, category and every name by which the
 * represented object is known.
 */
using System.Collections.Generic;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class RealmIdResult
    {
        [DataMember]
        [Description("Found realm ID.")]
        public string RealmId { get; set; }

        [DataMember]
        [Description("Found realm name.")]
        public string RealmName { get; set; }

        [DataMember]
        [Description("Found realm category.")]
        public string Category { get; set; }

        /// <summary>
        /// One object can have several names here, so a match against any entry points to the same
        /// realm.
        /// </summary>
        [DataMember]
        [Description("Possible names of the object represented by this realm. E.g. FQDN and NetBIOS name for AD domain.")]
        public List<string> AllNames { get; set; }
    }
}
