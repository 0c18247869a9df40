/*
 * Builds the extra parameters for an identity provider connector: a single "SiteUrl" entry formed
 * from the machine's fully qualified domain name over HTTPS.
 */
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Services.Connector
{
    public static class AdditionalParamsCreator
    {
        public static Dictionary<string, string> Create_IdentityProviderConnector()
        {
            // Each call returns a new dictionary, so callers may change it without affecting other
            // callers.
            return new Dictionary<string, string>()
            {
                { "SiteUrl", "https://" + WELVALIA.Utilities.Network.NetworkProperties.FullyQualifiedDomainName },
            };
        }
    }
}
