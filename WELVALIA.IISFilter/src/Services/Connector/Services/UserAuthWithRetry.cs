/*
 * Forwards online two-factor authentication calls to the IUserAuthenticationService behind the
 * AutoRetryableService base, each wrapped as a lambda for WithAllTheHelpICanGet. It can start 2FA
 * normally, without sending, or with push, read authentication types, check an OTP and check a
 * push challenge. GetPushChallengeOfflineCacheKey throws InvalidOperationException instead of
 * forwarding.
 */
using System;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class UserAuthWithRetry : AutoRetryableService<IUserAuthenticationService>, IUserAuthenticationService
    {
        public UserAuthWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthentication(string username, string ip, WhitelistComponent wlComponent)
        {
            return WithAllTheHelpICanGet(() => Service.StartTwoFactorAuthentication(username, ip, wlComponent));
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(string username, string ip, WhitelistComponent wlComponent)
        {
            // Forwards to the inner NoSend variant. Nothing in this wrapper sets it apart from
            // StartTwoFactorAuthentication above, so any difference between them lies in the inner
            // service.
            return WithAllTheHelpICanGet(() => Service.StartTwoFactorAuthenticationNoSend(username, ip, wlComponent));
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

        public AuthResult Authenticate(string username, string otp, string computername, string callerName, string machineName, MrkComponent? mrkComponent)
        {
            return WithAllTheHelpICanGet(() => Service.Authenticate(username, otp, computername, callerName, machineName, mrkComponent));
        }

        public PushChallengeRes CheckPushChallenge(string username, string challengeId)
        {
            return WithAllTheHelpICanGet(() => Service.CheckPushChallenge(username, challengeId));
        }

        public string GetPushChallengeOfflineCacheKey(string challengeId)
        {
            // Throws on every call without reaching Service, so the offline cache key for a push
            // challenge cannot be fetched through this class.
            throw new InvalidOperationException();
        }
    }
}
