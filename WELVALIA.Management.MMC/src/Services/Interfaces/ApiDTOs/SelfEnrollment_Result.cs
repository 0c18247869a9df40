/*
 * Reports which self-enrollments were completed, one nested object per authentication type, left
 * null for types not enrolled. SMS results give the contact details now in use, soft-token results
 * return the provisioning link and QR code, and FIDO signals completion by presence alone.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_Result
    {
        [DataMember]
        [Description("If present, the self-enrollment for SMS was done. Contains details about the self-enrollment completion.")]
        public SelfEnrollment_Result_Sms Sms { get; set; }

        [DataMember]
        [Description("If present, the self-enrollment for soft tokens was done. Contains details about the self-enrollment completion.")]
        public SelfEnrollment_Result_SoftTokens SoftTokens { get; set; }

        /// <summary>
        /// An empty type, so a non-null value is the only information it carries.
        /// </summary>
        [DataMember]
        [Description("If present, the self-enrollment for FIDO was done.")]
        public SelfEnrollment_Result_FIDO FIDO { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_Result_Sms
    {
        [DataMember]
        [Description("Phone number where SMS OTPs will be sent.")]
        public string PhoneNumber { get; set; }

        [DataMember]
        [Description("Email where OTPs will be sent.")]
        public string Email { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_Result_SoftTokens
    {
        /// <summary>
        /// Reuses ProvisioningLinkQR, so the client gets both the link and a base64 QR image to
        /// show the user.
        /// </summary>
        [DataMember]
        [Description("Provisioning URL.")]
        public ProvisioningLinkQR ProvisioningUrl { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_Result_FIDO
    {
    }
}
