/*
 * Carries a username and OTP for the older authentication API, serialized under lowercase member
 * names.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    using System.Runtime.Serialization;

    [DataContract]
    public class AuthenticateRequest
    {
        [DataMember]
        public string username { get; set; }

        [DataMember]
        public string otp { get; set; }
    }
}
