/*
 * Serializable wrapper that carries a single string key between service and caller.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class MRKwc
    {
        [DataMember]
        public string Key { get; set; }
    }
}
