/*
 * Response listing the expected OTP types together with an error code and message, the code kept
 * as a private enum and serialized as its string value. Its members have no explicit Name, so
 * their wire names are the member names.
 */
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces.Extensions;

namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    [DataContract]
    public class Start2FaResponse : IResponse
    {
        [DataMember]
        public OtpTypeEnum[] expected_otp { get; set; }

        private ErrorEnum errorEnum { get; set; }
        [DataMember]
        public string error
        {
            get { return StringEnums.StringEnums.GetStringValue(this.errorEnum); }
            set { errorEnum = StringEnums.StringEnums.GetEnumFromStringValue<ErrorEnum>(value); }
        }

        [DataMember]
        public string error_message { get; set; }

        public Start2FaResponse()
        {
            // Starts with an empty array rather than null, so readers of expected_otp need no null
            // check after default construction.
            this.expected_otp = new OtpTypeEnum[] {};
        }

        public Start2FaResponse(OtpTypeEnum[] expectedOtp, ErrorEnum error)
        {
            this.expected_otp = expectedOtp;
            errorEnum = error;
            error_message = error.ToFriendly();
        }
    }
}
