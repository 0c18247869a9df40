/*
 * Lists error codes for the older API, each paired with a fixed ERROR_ text form. None is 0, so an
 * unset value reads as no error. Numbers and texts map one to one, from 0 to 7.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.ApiEnumsOld
{
    public enum ErrorEnum
    {
        [StringValue("ERROR_NONE")]
        None                           = 0,

        [StringValue("ERROR_FAULT")]
        Fault                          = 1,

        [StringValue("ERROR_USER_NOT_FOUND")]
        UserNotFound                   = 2,

        [StringValue("ERROR_INSUFFICIENT_SMS_CREDITS")]
        InsufficientSmsCredits         = 3,

        [StringValue("ERROR_MISSING_OR_INVALID_PHONE_NUMBER")]
        MissingOrInvalidPhoneNumber    = 4,

        [StringValue("ERROR_CONFLICTING_TOKEN_PROVISIONED")]
        ConflictingTokenProvisioned    = 5,

        [StringValue("ERROR_USER_HANDLING")]
        UserHandlingError              = 6,

        [StringValue("ERROR_OFFLINE_ACTIVATION")]
        OfflineActivationError         = 7,
    }
}
