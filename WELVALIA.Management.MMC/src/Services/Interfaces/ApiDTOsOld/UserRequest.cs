/*
 * Base request that carries a username under the wire name "username"; ProvisionUserRequest
 * extends it.
 */
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.Extensions;

namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    [DataContract]
    public class UserRequest
    {
        [DataMember(Name = "username")]
        public string Username { get; set; }
    }
}
