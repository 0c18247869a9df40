using System;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption.Impersonation
{
    /// <summary>
    /// Runs the current thread as the cached user until disposed.
    /// </summary>
    interface IImpersonation : IDisposable
    {
    }
}
