using System.Collections.Generic;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Services.Connector
{
    /// <summary>
    /// Create Additional Params  for some special services and tasks.
    /// </summary>
    public static class AdditionalParamsCreator
    {
        /// <summary>
        /// Creates tne Additional Params for the Identity Provider Connector Task.
        /// </summary>
        /// <returns>Dictionary with additional params for Identity Provider Connector.</returns>
        public static Dictionary<string, string> Create_IdentityProviderConnector()
        {
            // The URL is built at call time from the host's current FQDN, always over https with
            // no port or path.
            return new Dictionary<string, string>
            {
                {
                    "SiteUrl",
                    "https://" + NetworkProperties.FullyQualifiedDomainName
                }
            };
        }
    }
}
