/*
 * Tells a client which authentication types a user may still self-enroll for and what data each
 * needs. A null nested object means that type is not offered; a present one lists, as booleans,
 * which fields must be filled. SelfEnrollment_UserInput carries the user's answers and
 * SelfEnrollment_Result the outcome, both with the same Sms, SoftTokens and FIDO shape.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_IncompleteData
    {
        [DataMember]
        [Description("If the user has some completely configured authentication type. In this case, a valid login must be done to receive selfEnrollmentKey (to be provided to SelfEnroll).")]
        public bool HasSomeCompleteType { get; set; }

        [DataMember]
        [Description("If present, the user can self-enroll for SMS. Contains description of data which have to be filled in.")]
        public SelfEnrollment_IncompleteData_Sms Sms { get; set; }

        [DataMember]
        [Description("If present, the user can self-enroll for soft tokens (OTP or push). Contains description of data which have to be filled in.")]
        public SelfEnrollment_IncompleteData_SoftTokens SoftTokens { get; set; }

        /// <summary>
        /// The FIDO type has no members, so a non-null value alone signals that FIDO enrollment is
        /// available.
        /// </summary>
        [DataMember]
        [Description("If present, the user can self-enroll for FIDO. Contains description of data which have to be filled in.")]
        public SelfEnrollment_IncompleteData_FIDO FIDO { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_IncompleteData_Sms
    {
        /// <summary>
        /// True means the field must be supplied, not that a value exists; the value itself travels
        /// in SelfEnrollment_UserInput_Sms.
        /// </summary>
        [DataMember]
        [Description("If phone number has to be filled in for the self-enrollment.")]
        public bool PhoneNumber { get; set; }

        [DataMember]
        [Description("If email has to be filled in for the self-enrollment.")]
        public bool Email { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_IncompleteData_SoftTokens
    {
        /// <summary>
        /// Same required-field flags as the SMS part; the values travel in
        /// SelfEnrollment_UserInput_SoftTokens.
        /// </summary>
        [DataMember]
        [Description("If phone number has to be filled in for the self-enrollment.")]
        public bool PhoneNumber { get; set; }

        [DataMember]
        [Description("If email has to be filled in for the self-enrollment.")]
        public bool Email { get; set; }
    }


    //------------DTO-----------------
    [DataContract]
    public class SelfEnrollment_IncompleteData_FIDO
    {
    }
}
