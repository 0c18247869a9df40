/*
 * Input for a core authentication request sent over WCF: credentials, MS-CHAPv2 challenge and
 * response bytes, domain, and flags saying which second factors are allowed.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class CoreAuthParameters
    {
        /// <summary>
        /// Only the username is required. The defaults are the plaintext protocol, an empty
        /// password, domain, original username and VPN group, a null challenge and response, and
        /// every allow flag false. DataContractSerializer does not run constructors, so a
        /// deserialized instance holds only the values that were sent, not these defaults.
        /// </summary>
        public CoreAuthParameters(string uname, string pwd = "", AuthProtocolType protocolType = AuthProtocolType.Plaintext, bool enforceCompound = false, byte[] challenge = null, byte[] response = null, string domain = "", string originalUsername = "", bool softTokenOtpAllowed = false, bool smsOtpAllowed = false, bool non2FactorAllowed = false, string allowedVpnGroup = "")
        {
            ProtocolType = protocolType;
            Username = uname;
            Password = pwd;
            Challenge = challenge;
            MsChapV2Response = response;
            Domain = domain;
            EnforceCompound = enforceCompound;
            OriginalUsername = originalUsername;
            SoftTokenOtpAllowed = softTokenOtpAllowed;
            SmsOtpAllowed = smsOtpAllowed;
            Non2FactorAllowed = non2FactorAllowed;
            AllowedVpnGroup = allowedVpnGroup;
        }

        [DataMember]
        public AuthProtocolType ProtocolType { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool EnforceCompound { get; set; }

        [DataMember]
        public byte[] Challenge { get; set; }

        [DataMember]
        public byte[] MsChapV2Response { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string OriginalUsername { get; set; }

        [DataMember]
        public bool SoftTokenOtpAllowed { get; set; }

        [DataMember]
        public bool SmsOtpAllowed { get; set; }

        [DataMember]
        public bool Non2FactorAllowed { get; set; }

        [DataMember]
        public string AllowedVpnGroup { get; set; }
    }
}
