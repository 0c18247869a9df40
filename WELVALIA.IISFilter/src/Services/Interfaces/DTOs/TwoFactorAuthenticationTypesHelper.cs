/*
 * Works out which second-factor methods to offer a user by reading profile flags and combining
 * TwoFactorAuthenticationTypes values with bitwise OR. When SMS is enabled and HasOTPValidated is
 * false, text message comes first and any app methods are added alongside it. Otherwise only the
 * app methods are collected. A hard token is added on top whenever it is enabled. The one
 * exception is a profile with WelvaliaEnabled set to false, which gets None.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public static class TwoFactorAuthenticationTypesHelper
    {
        /// <summary>
        /// Assumes userProfile is non-null, because its flags are read directly.
        /// </summary>
        public static TwoFactorAuthenticationTypes ConstructFromUserProfile(UserProfile userProfile)
        {
            // If user 2FA is disabled
            if (!userProfile.WelvaliaEnabled)
            {
                return TwoFactorAuthenticationTypes.None;
            }

            // The result starts at None so that the branches below can OR flags into it.
            TwoFactorAuthenticationTypes twoFactorAuthenticationTypes = TwoFactorAuthenticationTypes.None;

            // 2-Way SMS
            // If there is more than one 2FA type
            if (userProfile.SmsEnabled && (userProfile.SoftTokenEnabled || userProfile.SoftTokenPushEnabled) && !userProfile.HasOTPValidated)
            {
                // 2Way TOMS alone should be sent
                twoFactorAuthenticationTypes = TwoFactorAuthenticationTypes.TextMessage;
                
                // Append Soft Token as "just in case"
                if (userProfile.SoftTokenEnabled)
                {
                    // Example: SMS and a soft token are enabled and no OTP has been validated, so
                    // the result is TextMessage | Application.
                    twoFactorAuthenticationTypes |= TwoFactorAuthenticationTypes.Application;
                }

                if (userProfile.SoftTokenPushEnabled)
                {
                    twoFactorAuthenticationTypes |= TwoFactorAuthenticationTypes.ApplicationPush;
                }
            }

            // 2-Way SMS alone
            else if (userProfile.SmsEnabled && !userProfile.HasOTPValidated)
            {
                // Reached only when SMS is enabled, no OTP has been validated and neither app flag
                // is set.
                twoFactorAuthenticationTypes = TwoFactorAuthenticationTypes.TextMessage;
            }

            // Soft Token
            else
            {
                // Reached when SMS is off or HasOTPValidated is true. In the second case SMS is
                // dropped even if it is enabled, and this branch may add nothing.
                if (userProfile.SoftTokenEnabled)
                {
                    twoFactorAuthenticationTypes |= TwoFactorAuthenticationTypes.Application;
                }

                if (userProfile.SoftTokenPushEnabled)
                {
                    twoFactorAuthenticationTypes |= TwoFactorAuthenticationTypes.ApplicationPush;
                }
            }

            // Finally, check Hard Token
            if (userProfile.HardTokenEnabled)
            {
                // If no other method was chosen, the result is HardToken alone. Otherwise
                // HardToken is added to it, so Application becomes Application | HardToken.
                twoFactorAuthenticationTypes = twoFactorAuthenticationTypes == TwoFactorAuthenticationTypes.None
                    ? TwoFactorAuthenticationTypes.HardToken
                    : twoFactorAuthenticationTypes | TwoFactorAuthenticationTypes.HardToken;
            }
            
            // The result can still be None when 2FA is enabled but none of the method flags is
            // set.
            return twoFactorAuthenticationTypes;
        }
    }
}
