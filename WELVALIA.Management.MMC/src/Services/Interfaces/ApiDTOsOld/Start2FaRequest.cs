/*
 * Request carrying only a username, with its member name as the wire name.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    [DataContract]
    public class Start2FaRequest
    {
        [DataMember]
        public string username { get; set; }
    }
}
