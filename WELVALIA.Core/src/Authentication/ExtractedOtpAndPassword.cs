/*
 * Holds an OTP and a password as a pair; with private setters and no other members, only the
 * constructor assigns them.
 */
namespace WELVALIA.Core.Authentication
{
    public class ExtractedOtpAndPassword
    {
        public string ExtractedOtp { get; private set; }
        public string ExtractedPassword { get; private set; }

        public ExtractedOtpAndPassword(string extractedOtp, string extractedPassword)
        {
            ExtractedOtp = extractedOtp;
            ExtractedPassword = extractedPassword;
        }
    }
}
