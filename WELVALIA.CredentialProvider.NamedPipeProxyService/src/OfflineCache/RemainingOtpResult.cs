/*
 * Pairs a flag for showing a warning with a remaining count, which defaults to zero when not
 * given.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    public class RemainingOtpResult
    {
        public bool ShowWarn { get; set; }

        public int Remains { get; set; }

        public RemainingOtpResult(bool warn, int remains = 0)
        {
            ShowWarn = warn;
            Remains = remains;
        }
    }
}
