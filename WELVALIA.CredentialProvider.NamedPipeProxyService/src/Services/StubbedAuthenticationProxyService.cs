/*
 * Implements the proxy interface with fixed answers and uses no server or cache. Enabled and
 * AllowNon2FaUsers always return true, and CheckPushChallenge always returns Waiting. Only two
 * hard-coded user names are recognised, and only the first can authenticate.
 */
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Errors;
using NLog;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Services
{
    public class StubbedAuthenticationProxyService : IAuthenticationProxyService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        public StubbedAuthenticationProxyService()
        {
            Logger.Info("Instantiating stubbed authentication proxy service");
        }

        public EnabledResponse Enabled(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            Logger.Trace("Stubbed service returning enabled = {0}", true);
            return new EnabledResponse(true);
        }

        public Start2FaWithPushResponse Start2Fa(string username, string ip, CredentialProviderType cpType, CredentialProviderUsageScenario cpUsageScenario, ImpersonationParams impersonationParams, WarningsCollector warningsCollector, bool noSend = false)
        {
            Logger.Trace("Stubbed start 2FA for user '{0}({1})'", username ?? "NULL", ip ?? "NULL");
            // The first literal name gets an SMS prompt, and the second gets None, meaning no
            // second factor. Any other name, including null, gets UserNotFound, because string ==
            // accepts null.
            if (username == "alice")
            {
                return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.Sms);
            }
            else if (username == "bob")
            {
                return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.None);
            }
            else
            {
                return new Start2FaWithPushResponse(ErrorEnum.UserNotFound, "User cannot be found");
            }
        }

        public AuthenticateResponse Authenticate(string username, string otp, string sid, CredentialProviderType cpType, ImpersonationParams impersonationParams, WarningsCollector warningsCollector)
        {
            Logger.Trace("Stubbed Authenticating user '{0}'", username ?? "NULL");
            // Only the first literal name can authenticate, and only with the fixed OTP literal. A
            // different OTP returns AuthenticateResponse(false). Every other user, including the
            // second name that Start2Fa accepts, gets UserNotFound.
            if (username == "alice")
            {
                return new AuthenticateResponse(otp == "123456");
            }
            else
            {
                return new AuthenticateResponse(ErrorEnum.UserNotFound, "User cannot be found");
            }
        }

        public AllowNon2FaUsersResponse AllowNon2FaUsers(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            Logger.Trace("Stubbed service returning allow non-2FA users = {0}", true);
            return new AllowNon2FaUsersResponse(true);
        }

        public PushChallengeResponse CheckPushChallenge(string username, string challengeId, string offlineCacheKey, string userSID, CredentialProviderType cpType, WarningsCollector warningsCollector, ImpersonationParams impersonationParams)
        {
            // The challenge is never resolved: the result is Waiting for every input.
            Logger.Trace("Stubbed checking push challenge id '{0}, {1}'", username ?? "NULL", challengeId ?? "NULL");
            return new PushChallengeResponse(PushChallengeRes.Waiting);
        }
    }
}
