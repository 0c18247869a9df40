/*
 * Contract for detecting background requests and for starting, checking-and-prolonging, and ending
 * per-request whitelisting of background logins.
 */
using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.BackgroundLogin
{
    public interface IBackgroundLogin
    {
        bool IsBackgroundRequest(IRequestContext context);

        bool IsWhitelistedForBackgroundLogins_AndProlong(IRequestContext context);

        void StartWhitelistingForBackgroundLogins(IRequestContext context);
        void EndWhitelistingForBackgroundLogins(IRequestContext context);
    }
}
