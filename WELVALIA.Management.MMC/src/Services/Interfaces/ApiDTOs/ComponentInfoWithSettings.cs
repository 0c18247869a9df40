using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Component information with settings.
    /// </summary>
    [DataContract]
    public class ComponentInfoWithSettings
    {
        /// <summary>
        /// Information about the component instance.
        /// </summary>
        [DataMember, Description("Information about the component instance.")]
        public ComponentInfo Info { get; set; }

        /// <summary>
        /// Settings for the component instance.
        /// </summary>
        [DataMember, Description("Settings for the component instance.")]
        public ComponentSettings Settings { get; set; }
    }
}
