/*
 * Produces the fixed English label texts for the OTP entry and push approval pages from flags
 * saying which credential kinds are available. When no OTP kind is possible, the texts ask for the
 * Master Recovery Key (MRK) instead of an OTP.
 */
namespace WELVALIA.ExternalComponentCommon
{
    public class AuthenticationPageLabelCreator
    {
        public static string CreateText_OtpHeader(bool otpPossible)
        {
            return otpPossible ? "Enter OTP" : "Enter MRK";
        }

        public static string CreateText_OtpDescription(bool smsOtpPossible, bool genOtpPossible)
        {
            // Both flags true gives the combined text, and exactly one true gives the matching
            // single-source text. With neither true, the user is asked for the MRK.
            if (smsOtpPossible && genOtpPossible)
            {
                return "Enter the OTP generated on your device or delivered via SMS text.";
            }
            else if (smsOtpPossible)
            {
                return "Enter the OTP delivered via SMS text.";
            }
            else if (genOtpPossible)
            {
                return "Enter the OTP generated on your device.";
            }
            else
            {
                return "Enter the Master Recovery Key provided by your system administrator.";
            }

        }

        public static string CreateText_OtpEditHint(bool mrkOnly, bool otpPossible)
        {
            // Returns the same text as CreateText_OtpHeader for the same otpPossible value.
            return otpPossible ? "Enter OTP" : "Enter MRK";

        }

        public static string CreateText_PushHeader()
        {
            return "Approve login";
        }

        public static string CreateText_PushDescription(bool otpPossible)
        {
            // Push approval is always offered; otpPossible only decides whether the fallback named
            // is an OTP or the MRK.
            return otpPossible ? "Approve the login on your device or enter the OTP." : "Approve the login on your device or enter the Master Recovery Key.";
        }

        public static string CreateText_PushEnterOtpButton(bool otpPossible)
        {
            return otpPossible ? "Enter OTP" : "Enter MRK";
        }
    }
}
