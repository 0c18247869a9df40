/*
 * Decides whether a start-2FA result lets a user in without a second factor, and builds the copies
 * of service results that are sent back to the UI. Most FilterForUi overloads create a new object
 * and copy only chosen fields. As a result, the push challenge id and self-enrollment key are not
 * in what they return. The self-enrollment overload instead returns its input unchanged.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.ExternalComponentCommon
{
    public static class ResultUtils
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only Whitelisted is set; every other field keeps its default. The same object shape
        /// serves both a disabled component and a user allowed through without 2FA.
        /// </summary>
        public static StartTwoFactorResult CreateResultWithout2FA()
        {
            Logger.Trace("Creating result without 2FA");
            return new StartTwoFactorResult
            {
                Whitelisted = true
            };
        }

        /// <summary>
        /// TwoFactorAuthEnabled is nullable, and GetValueOrDefault(true) counts null as enabled.
        /// For example, with Whitelisted false, TwoFactorAuthEnabled null and allowNon2FAusers
        /// true, this returns false. The user is let through only when the value is explicitly
        /// false.
        /// </summary>
        public static bool AllowsWithout2FA(StartTwoFactorResult result, bool allowNon2FAusers)
        {
            Logger.Trace("Checking if result allows logging in without 2FA: allowNon2FAusers={0}", allowNon2FAusers);
            if (result.Whitelisted)
            {
                Logger.Trace("Whitelisted - allowed without 2FA");
                return true;
            }
            if (allowNon2FAusers)
            {
                Logger.Trace("Non-2FA users allowed");
                if (result.TwoFactorAuthEnabled.GetValueOrDefault(true) == false)
                {
                    Logger.Trace("Non-2FA users allowed and this is a user without 2FA");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes secret information.
        /// If user without 2FA, marks that the user is capable of 2FA.
        /// </summary>
        public static StartTwoFactorResult FilterForUi(StartTwoFactorResult result, bool allowNon2FAusers, bool needsOfflineCacheKey)
        {
            Logger.Trace("Filtering start2fa result for UI: allowNon2FAusers={0}, needsOfflineCacheKey={1}", allowNon2FAusers, needsOfflineCacheKey);
            // When the user is allowed through, the UI gets only the bare whitelisted result and
            // no field of the service result.
            if (AllowsWithout2FA(result, allowNon2FAusers))
            {
                return CreateResultWithout2FA();
            }
            else
            {
                AuthenticationTypes successfulTwoFaTypes = result.SuccessfulTwoFaTypes;
                // This user has no 2FA but is not allowed through. The success types from the
                // service are replaced by a value with the Sms and SoftTokens flags set.
                if (result.TwoFactorAuthEnabled.GetValueOrDefault(true) == false)
                {
                    Logger.Trace("User without 2FA");
                    successfulTwoFaTypes = new AuthenticationTypes
                    {
                        Sms = true,
                        SoftTokens = true
                    };
                }
                // PushChallengeId is not copied and stays null here. OfflineCacheKey is copied
                // only when needsOfflineCacheKey is true; WebLoginScreenHandler always passes
                // false.
                StartTwoFactorResult toReturn = new StartTwoFactorResult
                {
                    Whitelisted = false,
                    SuccessfulTwoFaTypes = successfulTwoFaTypes,
                    WaitingTwoFaTypes = result.WaitingTwoFaTypes,
                    IncompleteAuthenticationTypes = result.IncompleteAuthenticationTypes,
                    PushIdenticon = result.PushIdenticon,
                    AssertionOptions = result.AssertionOptions,
                    OfflineCacheKey = needsOfflineCacheKey ? result.OfflineCacheKey : null,
                    ConfirmingSelfEnrollment = result.ConfirmingSelfEnrollment
                };
                Logger.Trace("Start2fa result for UI: Whitelisted = {0}, SuccessfulTwoFaTypes = {1}, IncompleteAuthenticationTypes = {2}, PushChallengeId={3}, PushIdenticon={4}, OfflineCacheKey={5}", toReturn.Whitelisted, toReturn.SuccessfulTwoFaTypes, toReturn.IncompleteAuthenticationTypes != null, toReturn.PushChallengeId != null, toReturn.PushIdenticon, toReturn.OfflineCacheKey != null);
                return toReturn;
            }
        }

        public static AuthResult FilterForUi(AuthResult result)
        {
            Logger.Trace("Filtering auth result for UI");
            // Only Authenticated is copied. The SelfEnrollmentKey is left out;
            // WebLoginScreenHandler keeps it in the session instead.
            AuthResult toReturn = new AuthResult
            {
                Authenticated = result.Authenticated
            };
            Logger.Trace("Auth result for UI: Authenticated = {0}, SelfEnrollmentKey = {1}", toReturn.Authenticated, toReturn.SelfEnrollmentKey);
            return toReturn;
        }

        public static PushChallengeResult FilterForUi(PushChallengeResult result)
        {
            Logger.Trace("Filtering push challenge result for UI");
            // Only the push outcome is copied; the self-enrollment key is left out, as for
            // AuthResult.
            PushChallengeResult toReturn = new PushChallengeResult
            {
                Result = result.Result
            };
            Logger.Trace("Push result for UI: Result = {0}, SelfEnrollmentKey = {1}", toReturn.Result, toReturn.SelfEnrollmentKey);
            return toReturn;
        }

        public static SelfEnrollment_Result FilterForUi(SelfEnrollment_Result result)
        {
            Logger.Trace("Filtering self-enrollment result for UI");
            // No copy is made: the caller receives the same instance the authenticator returned.
            SelfEnrollment_Result toReturn = result;
            Logger.Trace("Self-enrollment result for UI: Sms = {0}, SoftTokens = {1}", toReturn.Sms != null, toReturn.SoftTokens != null);
            return toReturn;
        }
    }
}
