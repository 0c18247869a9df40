/*
 * Implements IOtpHasher by passing the OTP and salt to an OtpHashMaker instance held by each
 * hasher.
 */
using WELVALIA.Utilities;

namespace WELVALIA.Core.Offline
{
    public class OtpHasher : IOtpHasher
    {
        private OtpHashMaker hashMaker = new OtpHashMaker();

        public string CreateHash(string otp, string salt)
        {
            return hashMaker.Compute(otp, salt);
        }
    }
}
