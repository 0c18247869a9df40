/*
 * Minimal data-contract response holding an error code, serialized as its string value under
 * "error", plus a message the constructor derives from that code.
 */
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces.Extensions;

namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    [DataContract]
    public class GenericResponse : IResponse
    {
        private ErrorEnum ErrorEnum { get; set; }

        [DataMember(Name = "error")]
        public string Error
        {
            get { return StringEnums.StringEnums.GetStringValue(this.ErrorEnum); }
            // Deserializing "error" passes through this setter, turning the wire string back into
            // the private enum that the getter reads.
            set { ErrorEnum = StringEnums.StringEnums.GetEnumFromStringValue<ErrorEnum>(value); }
        }

        [DataMember(Name = "error_message")]
        public string ErrorMessage { get; set; }

        public GenericResponse(ErrorEnum error)
        {
            this.ErrorEnum = error;
            this.ErrorMessage = error.ToFriendly();
        }        
    }
}
