/*
 * Returns the outcome of checking a phone number string: the input echoed back, a status, the
 * detected country and an example number.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class PhoneNumberResult
    {
        [DataMember]
        [Description("Original number string provided for checking.")]
        public string CheckedNumber { get; set; }
        
        /// <summary>
        /// Not nullable, so an unset status serializes as the enum's zero value, which the
        /// description lists as invalid.
        /// </summary>
        [DataMember]
        [Description("Phone number check status. Possible values: 0 - invalid, 1 - unrecognized, 2 - valid.")]
        public PhoneNumberStatus Status { get; set; }

        [DataMember]
        [Description("Detected country for the provided phone number.")]
        public string Country { get; set; }

        [DataMember]
        [Description("Example phone number.")]
        public string Example { get; set; }
    }
}
