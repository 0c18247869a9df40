/*
 * Holds the user-facing texts for offline mode, 2FA initialization, generic errors and FIDO
 * failure as shared public static strings. Two of them are composite format strings whose {0}
 * placeholder must be filled with string.Format before they are shown.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs
{
    public static class MessageConstants
    {
        /// <summary>
        /// The "\n" splits the text into two lines wherever the display honours line breaks; the
        /// same pattern recurs below.
        /// </summary>
        public static string ErrorOfflineUserNotFound = "This user has never been connected to SOLVEREN Secure Authentication server in online mode before.\nPlease login in online mode first.";
        public static string ErrorOfflineLock = "Incorrect One Time Password. Please try again in online mode.";
        public static string ErrorOfflineCacheEmpty = "All successful login attempts in offline mode have been used up.\nPlease login in online mode.";
        public static string ErrorOfflineModeDenyAccess = "Logins in offline mode are disabled.\nPlease login in online mode.";
        /// <summary>
        /// {0} takes the number of offline logins left, so
        /// string.Format(WarningOfflineOtpLimitReached, 3) reads "You have 3 logins left in offline
        /// mode...".
        /// </summary>
        public static string WarningOfflineOtpLimitReached = "You have {0} logins left in offline mode. Login in online mode to prevent access blocking.";
        public static string OfflineModeActive = "You are in offline mode.";
        public static string OfflineMode_SmsAndPush = "You are in offline mode. It is not possible to send SMS OTPs or authentication request.";
        public static string OfflineMode_Sms = "You are in offline mode. It is not possible to send SMS OTPs.";
        public static string OfflineMode_Push = "You are in offline mode. It is not possible to send the authentication request.";
        public static string WarningProceedingOffline = "Proceeding in offline mode.";
        public static string WarningNotInitialized = "The 2FA authentication mechanism has not been initialized yet, please login in online mode to initialize it.";
        /// <summary>
        /// {0} takes an error code, which is inserted verbatim into the parentheses at the end.
        /// </summary>
        public static string WarningGeneric = "An error occurred during the authentication process, please check the logs and contact SOLVEREN support for more information (error code: {0}).";
        /// <summary>
        /// Mode names as lower-case fragments that can be embedded in a larger sentence.
        /// </summary>
        public static string ModeOnline = "online mode";
        public static string ModeOffline = "offline mode";

        /// <summary>
        /// Unlike the fields above, this is a const, so its value is compiled into every caller and
        /// cannot be reassigned at runtime.
        /// </summary>
        public const string ErrorMessageFatal = "An internal server error has occurred. Please contact your system administrator.";

        public static string FidoFail = "Fido failed.";
    }
}
