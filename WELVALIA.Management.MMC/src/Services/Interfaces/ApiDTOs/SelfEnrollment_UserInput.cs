/*
 * Carries the values a user or device supplies to self-enroll, shaped like
 * SelfEnrollment_IncompleteData: a non-null nested object requests enrollment for that type. SMS
 * and soft tokens take phone and email, guided by which fields the incomplete-data flags mark as
 * required, and FIDO takes the authenticator's registration response.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_UserInput
    {
        [DataMember]
        [Description("If present, the self-enrollment for SMS will be done. Contains values filled in by the user or device.")]
        public SelfEnrollment_UserInput_Sms Sms { get; set; }

        [DataMember]
        [Description("If present, the self-enrollment for soft tokens will be done. Contains values filled in by the user or device.")]
        public SelfEnrollment_UserInput_SoftTokens SoftTokens { get; set; }

        [DataMember]
        [Description("If present, the self-enrollment for FIDO will be done. Contains values filled in by the user or device.")]
        public SelfEnrollment_UserInput_FIDO FIDO { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_UserInput_Sms
    {
        /// <summary>
        /// Either contact field may be null when its requirement flag was false; this type does not
        /// check the strings.
        /// </summary>
        [DataMember]
        [Description("Phone number where SMS OTPs will be sent.")]
        public string PhoneNumber { get; set; }

        [DataMember]
        [Description("Email where OTPs will be sent.")]
        public string Email { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_UserInput_SoftTokens
    {
        /// <summary>
        /// Soft-token contact values go to provisioning, as in the result's ProvisioningLinkQR,
        /// rather than to OTP delivery.
        /// </summary>
        [DataMember]
        [Description("Phone number for application provisioning.")]
        public string PhoneNumber { get; set; }

        [DataMember]
        [Description("Email for application provisioning.")]
        public string Email { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_UserInput_FIDO
    {
        /// <summary>
        /// Holds the authenticator's registration response as an opaque string; nothing here parses
        /// it.
        /// </summary>
        [DataMember]
        [Description("Registration response from the FIDO authenticator.")]
        public string AttestationResponse { get; set; }
    }
}
