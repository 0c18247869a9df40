/*
 * Data contract that reports whether an invitation code was valid, together with the API username
 * and password created for it; each member is serialized through DataMember.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class AuthenticationServerAccess
    {
        [DataMember, System.ComponentModel.Description("If the invitation code was valid.")]
        public bool Valid { get; set; }
        [DataMember, System.ComponentModel.Description("Created API username.")]
        public string UserName { get; set; }
        [DataMember, System.ComponentModel.Description("Created API password.")]
        public string Password { get; set; }
    }
}
