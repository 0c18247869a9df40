/*
 * Lists three counter modes; CURRENT_COUNTER is 0 and the default.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum AuthenticationMode
    {
        CURRENT_COUNTER = 0,
        EXACT_COUNTER = 1,
        EXACT_COUNTER_ONE_OTP = 2
    }
}
