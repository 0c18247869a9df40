/*
 * Forwards offline two-factor authentication calls to the IOfflineAuthenticationService behind the
 * AutoRetryableService base, each wrapped as a lambda for WithAllTheHelpICanGet. It covers
 * starting a 2FA attempt with or without push, reading a user's authentication types, and the two
 * verify-and-sync calls that carry the last used offline OTP hashes and a hash salt. Every member
 * forwards its arguments unchanged and returns the inner result, and none throws on its own.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class OfflineAuthWithRetry : AutoRetryableService<IOfflineAuthenticationService>, IOfflineAuthenticationService
    {
        public OfflineAuthWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthentication(string username, string ip, WhitelistComponent wlComponent)
        {
            return WithAllTheHelpICanGet(() => Service.StartTwoFactorAuthentication(username, ip, wlComponent));
        }

        public Start2FaResult StartTwoFactorAuthenticationWithPush(string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            return WithAllTheHelpICanGet(() => Service.StartTwoFactorAuthenticationWithPush(username, ip, wlComponent, pushComponent));
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypes(string username)
        {
            return WithAllTheHelpICanGet(() => Service.GetAuthenticationTypes(username));
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypesWithPush(string username)
        {
            return WithAllTheHelpICanGet(() => Service.GetAuthenticationTypesWithPush(username));
        }

        public AuthenticateAndSyncResult AuthenticateAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps, string username, string computername, string otp, string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent)
        {
            // All eight arguments, including a possibly null mrkComponent, are captured by the
            // lambda and passed by position, so their order here has to match the inner method's
            // parameter order.
            return WithAllTheHelpICanGet(() => Service.AuthenticateAndSync(lastUsedOfflineOtps, username, computername, otp, offlineOtpsHashSalt, callerName, machineName, mrkComponent));
        }

        public PushChallengeAndSyncResult CheckPushChallengeAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps, string username, string pushChallengeId, string offlineCacheKey, string computername, string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent)
        {
            // Follows the same pattern as AuthenticateAndSync, but takes a push challenge id and
            // an offline cache key instead of an OTP.
            return WithAllTheHelpICanGet(() =>
                Service.CheckPushChallengeAndSync(lastUsedOfflineOtps, username, pushChallengeId, offlineCacheKey, computername, offlineOtpsHashSalt, callerName, machineName, mrkComponent)
            );
        }
    }
}
