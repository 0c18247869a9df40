/*
 * Holds two web-console contracts: a login screen reply with session data, and basic information
 * about the signed-in console user.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    [DataContract]
    public class WebLoginScreenResponse
    {
        [DataMember]
        public string Response { get; set; }

        [DataMember]
        public string SessionData { get; set; }
    }

    [DataContract]
    public class WebConsoleSessionInfo
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public bool DomainUser { get; set; }
    }
}
