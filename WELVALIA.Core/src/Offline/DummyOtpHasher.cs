/*
 * Returns the OTP unchanged and ignores the salt, so hash equals input.
 */
namespace WELVALIA.Core.Offline
{
    public class DummyOtpHasher : IOtpHasher
    {
        public string CreateHash(string otp, string salt)
        {
            return otp;
        }
    }
}
