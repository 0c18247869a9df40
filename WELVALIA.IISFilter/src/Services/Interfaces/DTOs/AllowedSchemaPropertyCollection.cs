/*
 * Data contract that carries two serializable lists of schema properties: one of preferred
 * properties and one of other allowed properties.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class AllowedSchemaPropertyCollection
    {
        [DataMember]
        public IList<SchemaProperty> PreferredProperties { get; set; }

        [DataMember]
        public IList<SchemaProperty> OtherAllowedProperties { get; set; }
    }
}
