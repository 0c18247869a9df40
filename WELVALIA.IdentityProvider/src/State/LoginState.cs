using System.Collections.Generic;
using ITfoxtec.Identity.Saml2;
using WELVALIA.ExternalComponentCommon;

namespace WELVALIA.IdentityProvider
{
    /// <summary>
    /// The sign-in of one configuration in a browser session: the user the upstream identity
    /// provider returned, and whether the 2FA step logged the user in.
    /// </summary>
    public class LoginState
    {
        public UserAndRealm User { get; set; }
        public string NameId { get; set; }
        public bool Authenticated { get; set; }
        public Saml2AuthnResponse ResponseFromIdentityProvider { get; set; }

        /// <summary>
        /// The web login screen's session values (push challenge id, self-enrollment key).
        /// </summary>
        public Dictionary<string, string> AlrilixLoginData { get; } = new Dictionary<string, string>();
    }
}
