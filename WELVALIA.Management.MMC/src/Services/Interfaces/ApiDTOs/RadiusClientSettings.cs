/*
 * Gathers everything configured for one RADIUS client: identity and shared secret, which
 * second-factor methods are accepted and whether the password field carries password plus OTP,
 * first-factor and challenge behavior, group restriction, realm selection and attribute lists.
 * Several members only make sense as pairs, such as RestrictVpnAccess with AllowedVpnGroup and
 * RealmMode with Realm, and the first-factor flags decide whether the component or the server
 * checks the password.
 */
using System.Collections.Generic;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    /// <summary>
    /// Contains all RADIUS client settings.
    /// </summary>
    [DataContract]
    public class RadiusClientSettings
    {
        [DataMember]
        [Description("Allow logging in for users without 2FA.")]
        public bool AllowNon2FaUsers { get; set; }

        [DataMember]
        [Description("Unique RADIUS client ID.")]
        public string Id { get; set; }

        [DataMember]
        [Description("Display name.")]
        public string ClientName { get; set; }

        [DataMember]
        [Description("Client IP. Only connections from this IP will be allowed.")]
        public string ClientIp { get; set; }

        [DataMember]
        [Description("RADIUS protocol shared secret (this same secret must be set on the client).")]
        public string SharedSecret { get; set; }
   
        /// <summary>
        /// This flag and the other AuthMobile and AuthHardToken switches carry no Description, so
        /// they appear undocumented in the generated API description.
        /// </summary>
        [DataMember]
        public bool AuthSmsIsEnabled { get; set; }

        /// <summary>
        /// Together with the compound flags and SkipFirstFactorValidation, this decides who checks
        /// the first factor, so changing one can require changing the others.
        /// </summary>
        [DataMember]
        [Description("Allow the user to enter \"sms\" as a password to obtain SMS. If true, the component has to validate the first factor.")]
        public bool RequestSmsIsEnabled { get; set; }

        [DataMember]
        public bool AuthMobileIsEnabled { get; set; }

        [DataMember]
        public bool AuthMobilePushIsEnabled { get; set; }

        [DataMember]
        public bool AuthHardTokenIsEnabled { get; set; }

        /// <summary>
        /// The two compound flags change what the password field holds, password followed by OTP
        /// instead of OTP alone.
        /// </summary>
        [DataMember]
        [Description("Instead of mobile OTP, Password must contain password+OTP (so, include first factor, too). If false, the component has to validate the first factor.")]
        public bool AuthMobileCompoundIsEnabled { get; set; }

        [DataMember]
        [Description("Instead of hard token OTP, Password must contain password+OTP (so, include first factor, too). If false, the component has to validate the first factor.")]
        public bool AuthHardTokenCompoundIsEnabled { get; set; }

        /// <summary>
        /// AllowedVpnGroup is described as applying only when this is true, so a group name set
        /// alone has no stated effect.
        /// </summary>
        [DataMember]
        [Description("If to enable the AllowedVpnGroup setting.")]
        public bool RestrictVpnAccess { get; set; }

        [DataMember]
        [Description("If specified, only users from this Active Directory group will be allowed.")]
        public string AllowedVpnGroup { get; set; }

        [DataMember]
        [Description("Set this to true if the component validates first factor (so, ALRILIX does not have to validate it).")]
        public bool SkipFirstFactorValidation { get; set; }

        [DataMember]
        [Description("Use two step authentication. First step will validate first factor. Second step will validate second factor.")]
        public bool UseRadiusChallenge { get; set; }

        /// <summary>
        /// Only mode 2 uses Realm; the other modes derive the realm from the running domain or the
        /// user name, so Realm can be left empty there.
        /// </summary>
        [DataMember]
        [Description("How user realm is obtained. Possible values: 0 - always send current domain (where the RADIUS component runs) as the realm, 1 - always send current domain or recognized domains in trust (according to domain part of user name), 2 - always send the pre-defined realm.")]
        public RealmMode RealmMode { get; set; }

        [DataMember]
        [Description("Realm ID (if RealmMode is 2).")]
        public string Realm { get; set; }

        /// <summary>
        /// Both attribute lists have no initializer and are null when the sender omits them.
        /// </summary>
        [DataMember]
        [Description("Additional attributes to send.")]
        public List<RadiusAttributeSettings> Attributes { get; set; }

        [DataMember]
        [Description("Attributes in request.")]
        public List<RadiusAttributeBasicSettings> AttributesInRequest { get; set; }
        
        /// <summary>
        /// A plain bool, so it is false whenever the member is missing from a message.
        /// </summary>
        [DataMember]
        [Description("Require RADIUS Message Authenticator attribute in all requests.")]
        public bool RequireMessageAuthenticatorAttribute { get; set; }
    }
}
