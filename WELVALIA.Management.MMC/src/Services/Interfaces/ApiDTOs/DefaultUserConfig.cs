using WELVALIA.Services.Interfaces.DTOs;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Default configuration for new users.
    /// </summary>
    [DataContract]
    public class DefaultUserConfig
    {
        /// <summary>
        /// The DataContractSerializer builds objects without calling constructors. These defaults
        /// therefore apply only to instances created in code. A deserialized instance that lacks
        /// these members gets null AuthenticationTypes and SoftTokenType 0.
        /// </summary>
        public DefaultUserConfig()
        {
            // Ensures code-created instances never have null AuthenticationTypes. Without this,
            // callers reading nested flags would need their own null check.
            AuthenticationTypes = new AuthenticationTypes();
            // Sets HOTP so a newly built config carries a listed token type rather than the enum's
            // zero value, which the description does not list.
            SoftTokenType = TokenTypes.HOTP;
        }

        /// <summary>
        /// Enabled authentication types. If saving using SetCoreSettings and this member is specified, all its members have to be filled in correctly (the whole structure will be saved). Use GetCoreSettings to get current values.
        /// </summary>
        [DataMember, Description("Enabled authentication types. If saving using SetCoreSettings and this member is specified, all its members have to be filled in correctly (the whole structure will be saved). Use GetCoreSettings to get current values.")]
        public AuthenticationTypes AuthenticationTypes { get; set; }

        /// <summary>
        /// Type mobile application token for new users. Possible values: 1 - HOTP, 2 - TOTP.
        /// </summary>
        [DataMember, Description("Type mobile application token for new users. Possible values: 1 - HOTP, 2 - TOTP.")]
        public TokenTypes SoftTokenType { get; set; }
    }
}
