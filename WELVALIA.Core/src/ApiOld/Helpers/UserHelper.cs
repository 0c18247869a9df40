/*
 * Copies a user profile's name, phone number, lock flag, failure count and last failure and
 * success times into the older API's UserResponse, and turns the given two-factor types into an
 * array of OTP types through ToOtpTypes.
 */
using System.Linq;
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Extensions;

namespace WELVALIA.Core.ApiOld.Helpers
{
    public static class UserHelper
    {
        public static UserResponse CreateUserResponse(UserProfile userProfile, TwoFactorAuthenticationTypes twoFaTypes)
        {
            return new UserResponse
            {
                Username = userProfile.Name,
                MobileNumber = userProfile.PhoneNumber,
                IsLocked = userProfile.TwoFactorAuthLocked,
                ConsecutiveFailures = userProfile.UnsuccessfulAttempts,
                LastFailureDT = userProfile.LastFailedAuthentication,
                LastSuccessDT = userProfile.LastSuccessfulAuthentication,
                OtpTypes = twoFaTypes.ToOtpTypes().ToArray()
            };
        }
    }
}
