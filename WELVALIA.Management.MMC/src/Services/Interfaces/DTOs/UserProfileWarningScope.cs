/*
 * Lists five warning scopes, numbered 0 to 4, with SMS as the default.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum UserProfileWarningScope
    {
        SMS = 0,
        SOFT_TOKENS = 1,
        SOFT_TOKENS_PUSH = 2,
        HARD_TOKENS = 3,
        FIDO = 4
    }
}
