/*
 * Holds a site URL together with its identity provider configuration object.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.IdentityProvider.Config
{
    public class ProxyConfiguration
    {
        public string SiteUrl { get; set; }
        public IdentityProviderConfiguration Configuration { get; set; }
    }
}
