/*
 * References one component by two keys: the key of its component type and the key of the component
 * itself.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class UsedComponent
    {
        [DataMember]
        [Description("Unique component type identifier.")]
        public string ComponentTypeKey { get; set; }

        [DataMember]
        [Description("Unique component identifier.")]
        public string ComponentKey { get; set; }
    }
}
