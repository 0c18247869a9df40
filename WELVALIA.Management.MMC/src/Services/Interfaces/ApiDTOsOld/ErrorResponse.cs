/*
 * Carries an error code and message as a data-contract response. The enum code is kept privately
 * and reaches the serializer only as its string value under "error", beside a readable text under
 * "error_message".
 */
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces.Extensions;

namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    [DataContract]
    public class ErrorResponse : IResponse
    {
        private ErrorEnum errorEnum { get; set; }

        [DataMember(Name = "error")]
        public string error
        {
            get { return StringEnums.StringEnums.GetStringValue(errorEnum); }
            set { errorEnum = StringEnums.StringEnums.GetEnumFromStringValue<ErrorEnum>(value); }
        }

        [DataMember(Name = "error_message")]
        public string error_message { get; set; }

        public ErrorResponse(ErrorEnum error, string message = null)
        {
            this.errorEnum = error;
            // A null message falls back to the code's friendly text, so callers may pass only the
            // code.
            this.error_message = message ?? error.ToFriendly();
        }        
    }
}
