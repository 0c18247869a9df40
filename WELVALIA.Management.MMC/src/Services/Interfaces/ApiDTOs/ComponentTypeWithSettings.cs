using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Component type information (basic identification or whole information) with settings.
    /// </summary>
    [DataContract]
    public class ComponentTypeWithSettings
    {
        /// <summary>
        /// Information about the component type instance.
        /// </summary>
        [DataMember, Description("Information about the component type instance.")]
        public ComponentTypeInfo_KeyOnly Info { get; set; }

        /// <summary>
        /// Settings for the component type.
        /// </summary>
        [DataMember, Description("Settings for the component type.")]
        public ComponentTypeSettings Settings { get; set; }
    }
}
