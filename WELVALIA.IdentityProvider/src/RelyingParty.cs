using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using ITfoxtec.Identity.Saml2;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.IdentityProvider
{
    /// <summary>
    /// One service provider of a configuration: its issuer, where its answers go, and the SAML
    /// settings used toward it.
    /// </summary>
    public class RelyingParty
    {
        public Saml2Configuration Configuration { get; set; }
        public Uri Issuer { get; set; }
        public Uri SingleSignOnDestination { get; set; }
        public Uri SingleLogoutResponseDestination { get; set; }
        public List<IdentityProviderConfiguration_ClaimsTranslationRule> ClaimsTranslationRules { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// A path-safe id of the service provider: the hex SHA-256 of its issuer.
        /// </summary>
        public string CreateId()
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Issuer.OriginalString))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
