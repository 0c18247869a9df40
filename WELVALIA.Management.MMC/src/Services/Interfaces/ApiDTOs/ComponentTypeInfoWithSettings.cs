using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Information about type of components.  
    /// </summary>
    [DataContract]
    public class ComponentTypeInfoWithSettings
    {
        /// <summary>
        /// Information about the component type. Cannot be changed.
        /// </summary>
        [DataMember, Description("Information about the component type. Cannot be changed.")]
        public ComponentTypeInfo Info { get; set; }

        /// <summary>
        /// Settings for the component type.
        /// </summary>
        [DataMember, Description("Settings for the component type.")]
        public ComponentTypeSettings Settings { get; set; }

        /// <summary>
        /// Count of components of this type.
        /// </summary>
        [DataMember, Description("Count of components of this type.")]
        public int? Count { get; set; }
    }
}
