using System;

namespace WELVALIA.IISFilter.Identity
{
    using System.Web;
    using Utilities.Network;

    /// <summary>
    /// Prefers the Windows logon name when the request is authenticated and falls back to the given
    /// extractor otherwise.
    /// </summary>
    public class ExchangeControlPanel2010IdentityExtractor : IIdentityExtractor
    {
        private readonly IIdentityExtractor _fallbackExtractor;

        public ExchangeControlPanel2010IdentityExtractor(IIdentityExtractor fallbackExtractor)
        {
            _fallbackExtractor = fallbackExtractor;
        }

        public string ExtractUsername(HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // NTLM authentication
            // this contains the name of the authenticated user
            if (context.Request.IsAuthenticated && context.Request.LogonUserIdentity != null)
            {
                var ntlmAuthenticatedUsername = context.Request.LogonUserIdentity.Name;

                // not sure what we should do if this is true, lets use the fallback extractor for now
                if (string.IsNullOrEmpty(ntlmAuthenticatedUsername))
                {
                    return _fallbackExtractor.ExtractUsername(context);
                }

                return ntlmAuthenticatedUsername;
            }
            
            // if it is not NTLM, let the fallback extractor figure it out
            // this works for cookie authentication - username is in ASP.NET session state
            return _fallbackExtractor.ExtractUsername(context);
        }

        /// <summary>
        /// Strips the domain from the extracted name, while null or empty passes through unchanged.
        /// </summary>
        public string ExtractUserKey(HttpContext context)
        {
            var username = ExtractUsername(context);

            if (string.IsNullOrEmpty(username))
            {
                return username;
            }

            return DomainHelper.ExtractUsername(username);
        }
    }
}
