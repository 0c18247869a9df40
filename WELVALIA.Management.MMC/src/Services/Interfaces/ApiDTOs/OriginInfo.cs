/*
 * Describes one origin URL for display to an administrator, with the component types it was seen
 * in.
 */
using System.Collections.Generic;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class OriginInfo
    {
        [DataMember]
        [Description("Origin URL.")]
        public string Url { get; set; }

        [DataMember]
        [Description("Description to be displayed for the admin.")]
        public string Description { get; set; }

        /// <summary>
        /// No initializer creates the list, so it is null when the sender omits it.
        /// </summary>
        [DataMember]
        [Description("Types of components where this origin appeared.")]
        public List<ComponentTypeInfo> ComponentTypes { get; set; }
    }
}
