/*
 * Carries the outcome of checking an MRK against the offline cache: success, user not cached,
 * invalid MRK, or empty cache.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    public class CheckMrkResult
    {
        public CheckMrkResult.State Result { get; set; }

        public CheckMrkResult(CheckMrkResult.State state)
        {
            this.Result = state;
        }

        public enum State : int
        {
            Success,
            UserNotCached,
            InvalidMrk,
            EmptyCache
        }
    }
}
