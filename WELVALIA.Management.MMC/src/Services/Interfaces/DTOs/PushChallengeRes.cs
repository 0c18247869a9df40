/*
 * Lists push challenge outcomes; NoChange is 0 and thus the default.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum PushChallengeRes
    {
        NoChange = 0,
        Authorized = 1,
        Declined = 2,
        DoNotAskAgain = 3,
    }
}
