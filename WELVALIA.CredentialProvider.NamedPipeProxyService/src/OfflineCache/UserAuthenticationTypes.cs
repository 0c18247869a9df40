/*
 * Wraps a single TwoFactorAuthenticationTypes flags value in a settable property.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    internal class UserAuthenticationTypes
    {
        public TwoFactorAuthenticationTypes AuthenticationTypes { get; set; }
    }
}
