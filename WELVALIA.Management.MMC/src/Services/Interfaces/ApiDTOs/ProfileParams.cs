/*
 * Carries editable user profile fields: phone and email used for provisioning and OTP delivery,
 * display name, and the mobile token type.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class ProfileParams
    {
        [DataMember]
        [Description("User's phone number. Is used to send provisioning and OTP messages.")]
        public string PhoneNumber { get; set; }

        [DataMember]
        [Description("User's email. Can be used to send provisioning and OTP messages.")]
        public string Email { get; set; }

        [DataMember]
        [Description("User's display name. Displayed in user list, can be edited.")]
        public string Displayname { get; set; }

        /// <summary>
        /// Nullable, so a request can omit the token type; the described codes must match
        /// TokenTypes from the DTOs namespace.
        /// </summary>
        [DataMember]
        [Description("Mobile application token type. Possible values: 1 - HOTP, 2 - TOTP.")]
        public TokenTypes? SoftTokenType { get; set; }
    }
}
