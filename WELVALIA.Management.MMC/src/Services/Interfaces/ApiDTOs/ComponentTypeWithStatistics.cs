using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Component type information with statistics.
    /// </summary>
    [DataContract]
    public class ComponentTypeWithStatistics
    {
        /// <summary>
        /// Information about the component type.
        /// </summary>
        [DataMember, Description("Information about the component type.")]
        public ComponentTypeInfo Info { get; set; }

        /// <summary>
        /// Current statistics for the component type.
        /// </summary>
        [DataMember, Description("Current statistics for the component type.")]
        public ComponentTypeStatistics Statistics { get; set; }
    }
}
