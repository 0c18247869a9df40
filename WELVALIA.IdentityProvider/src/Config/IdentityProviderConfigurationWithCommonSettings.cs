/*
 * Pairs an identity provider configuration with the site's base URL, which ConfigProvider joins
 * into issuer and endpoint URLs.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.IdentityProvider.Config
{
    internal class IdentityProviderConfigurationWithCommonSettings
    {
        public IdentityProviderConfiguration Configuration { get; set; }
        public string SiteUrl { get; set; }
    }
}
