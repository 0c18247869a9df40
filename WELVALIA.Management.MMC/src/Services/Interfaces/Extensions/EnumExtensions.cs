/*
 * Turns error codes into short English messages for display, and turns a set of two-factor flags
 * into a list of OTP types. Both ToFriendly overloads share the same message table. The string
 * overload first resolves its text through GetEnumFromStringValue, which matches it against the
 * StringValue attributes of the ErrorEnum members.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.Extensions
{
    public static class EnumExtensions
    {
        public static string ToFriendly(this ErrorEnum error)
        {
			//used e.g. in MMC
            switch (error)
            {
                // None gives an empty string rather than a message; any member without its own
                // case falls to Unknown error.
                case ErrorEnum.None: return string.Empty;
                case ErrorEnum.UserNotFound:
                    return "Invalid user credentials";
                case ErrorEnum.InsufficientSmsCredits: return "Insufficient SMS credits";
                case ErrorEnum.MissingOrInvalidPhoneNumber: return "Missing or invalid phone number";
                case ErrorEnum.ConflictingTokenProvisioned: return "Conflicting token provisioned";
				case ErrorEnum.OfflineActivationError: return "Offline activation error";
                default: return "Unknown error";
            }
        }

        /// <summary>
        /// A string matching no StringValue attribute makes GetEnumFromStringValue throw
        /// ArgumentException instead of reaching the Unknown error default.
        /// </summary>
        public static string ToFriendly(this string error)
        {
            //used e.g. in MMC
            switch (error.GetEnumFromStringValue<ErrorEnum>())
            {
                case ErrorEnum.None: return string.Empty;
                case ErrorEnum.UserNotFound:
                    return "Invalid user credentials";
                case ErrorEnum.InsufficientSmsCredits: return "Insufficient SMS credits";
                case ErrorEnum.MissingOrInvalidPhoneNumber: return "Missing or invalid phone number";
                case ErrorEnum.ConflictingTokenProvisioned: return "Conflicting token provisioned";
                case ErrorEnum.OfflineActivationError: return "Offline activation error";
                default: return "Unknown error";
            }
        }

        /// <summary>
        /// Adds at most one entry per flag, always in the order App, Sms, HardToken. For example,
        /// Application plus HardToken gives [App, HardToken], and no matching flags gives an empty
        /// list.
        /// </summary>
        public static IList<OtpTypeEnum> ToOtpTypes(this TwoFactorAuthenticationTypes tfaType)
        {
            var otpTypes = new List<OtpTypeEnum>();

            if (tfaType.IsSet(TwoFactorAuthenticationTypes.Application))
                otpTypes.Add(OtpTypeEnum.App);

            if (tfaType.IsSet(TwoFactorAuthenticationTypes.TextMessage))
                otpTypes.Add(OtpTypeEnum.Sms);

            if (tfaType.IsSet(TwoFactorAuthenticationTypes.HardToken))
                otpTypes.Add(OtpTypeEnum.HardToken);

            return otpTypes;
        }
    }
}
