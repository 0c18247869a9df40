using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// CoreSettings FIDO settings.
    /// </summary>
    [DataContract]
    public class FIDOSettings
    {
        /// <summary>
        /// FIDO2 attestation conveyance preference option.
        /// </summary>
        [DataMember]
        [SwaggerWcf.Attributes.SwaggerWcfHidden]
        public string Attestation { get; set; }

        /// <summary>
        /// Indicates the level of authenticator discoverable credentials (passkeys) support.
        /// </summary>
        [DataMember]
        [SwaggerWcf.Attributes.SwaggerWcfHidden]
        public bool RequireResidentKey { get; set; }
        
        /// <summary>
        /// FIDO2 Relying Party requirement regarding user verification (authenticators that have a second factor (e.g. PIN, biometrics)).
        /// </summary>
        [DataMember, Description("FIDO2 Relying Party requirement regarding user verification (authenticators that have a second factor (e.g. PIN, biometrics)).")]
        public string UserVerification { get; set; }

        /// <summary>
        /// FIDO2 Relying Party preferred authenticator attachment modality (bound or detachable authenticators).
        /// </summary>
        [DataMember, Description("FIDO2 Relying Party preferred authenticator attachment modality (bound or detachable authenticators).")]
        public string AuthenticatorAttachment { get; set; }
    }
}
