/*
 * Carries the outcome of an offline OTP check, one of four states, together with a remaining count
 * that defaults to zero.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    public class CheckOtpResult
    {
        public CheckOtpResult.State Result { get; set; }

        public int Remains { get; set; }

        public CheckOtpResult(CheckOtpResult.State state, int remains = 0)
        {
            this.Result = state;
            this.Remains = remains;
        }

        public enum State : int
        {
            Success,
            UserNotCached,
            InvalidOtp,
            EmptyCache
        }
    }
}
