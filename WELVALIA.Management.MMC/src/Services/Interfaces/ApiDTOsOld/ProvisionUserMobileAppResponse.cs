/*
 * Response carrying an installation URL plus the error code and message pair, with the code held
 * as a private enum and serialized as its string value. The constructors chain, so passing only a
 * URL means ErrorEnum.None and its friendly message.
 */
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces.Extensions;

namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{    
    [DataContract]
    public class ProvisionUserMobileAppResponse : IResponse
    {
        [DataMember(Name ="installation_url")]
        public string InstallationUrl { get; set; }

        private ErrorEnum ErrorEnum { get; set; }

        [DataMember(Name = "error")]
        public string Error
        {
            get { return StringEnums.StringEnums.GetStringValue(this.ErrorEnum); }
            set { ErrorEnum = StringEnums.StringEnums.GetEnumFromStringValue<ErrorEnum>(value); }
        }

        [DataMember(Name = "error_message")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Leaves the private code at its zero value and both strings null, for callers that set
        /// the members afterwards.
        /// </summary>
        public ProvisionUserMobileAppResponse()
        {
        }

        public ProvisionUserMobileAppResponse(string installationUrl)
            : this(installationUrl, ErrorEnum.None)
        {

        }

        public ProvisionUserMobileAppResponse(string installationUrl, ErrorEnum error)
        {
            this.InstallationUrl = installationUrl;
            this.ErrorEnum = error;
            this.ErrorMessage = error.ToFriendly();
        }
    }
}
