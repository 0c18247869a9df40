/*
 * Lists ten warning kinds, from 0 to 9; PHONE_NUMBER_MISSING is 0 and so the default, and
 * EMAIL_MISSING is the highest at 9.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum UserProfileWarningType
    {
        PHONE_NUMBER_MISSING = 0,
        WILL_TRANSITION = 1,
        TRANSITIONING = 2,
        WAITING_TO_SEND_APP = 3,
        WAITING_TO_INITIALIZE = 4,
        WAITING_TO_USE_APP = 5,
        NOT_ASSIGNED = 6,
        DISABLED_GLOBALLY = 7,
        NOT_SUPPORTED = 8,
        EMAIL_MISSING = 9
    }
}
