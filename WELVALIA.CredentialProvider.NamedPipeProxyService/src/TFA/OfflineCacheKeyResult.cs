/*
 * Mutable holder for an offline cache key set by a called component.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.TFA {
    public class OfflineCacheKeyResult {
        public string offlineCacheKey;
    }
}
