/*
 * Builds the older authentication API's reply from a success flag and an ErrorEnum, serializing
 * the error as the enum's string value with a friendly message.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    using System.Runtime.Serialization;

    using WELVALIA.Services.Interfaces.ApiEnumsOld;
    using WELVALIA.Services.Interfaces.Extensions;
    using WELVALIA.Services.Interfaces.StringEnums;

    [DataContract]
    public class AuthenticateResponse : IResponse
    {
        public AuthenticateResponse(bool authenticated, ErrorEnum error)
        {
            this.authenticated = authenticated;
            this.ErrorEnum = error;
            // error_message is set only here, so later changes through Error leave it unchanged.
            this.error_message = error.ToFriendly();
        }
 
        public AuthenticateResponse()
        { }

        [DataMember]
        public bool authenticated { get; set; }

        /// <summary>
        /// Not a DataMember; it reaches the wire only through Error, which converts it to and from
        /// its string value.
        /// </summary>
        private ErrorEnum ErrorEnum { get; set; }

        [DataMember(Name = "error")]
        public string Error
        {
            get
            {
                return this.ErrorEnum.GetStringValue();
            }

            set
            {
                this.ErrorEnum = value.GetEnumFromStringValue<ErrorEnum>();
            }
        }

        [DataMember]
        public string error_message { get; set; }
    }
}
