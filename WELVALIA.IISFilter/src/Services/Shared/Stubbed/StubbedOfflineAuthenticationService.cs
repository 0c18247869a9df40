/*
 * Answers offline authentication calls by forwarding each one to an injected
 * IUserAuthenticationService and wrapping its result. No offline OTP hashes or master recovery
 * keys are produced: both sync results set them to null. The last-used hashes, salts and cache key
 * arguments are ignored. Starting 2FA with push reuses the plain start path, so pushComponent has
 * no effect.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Shared.Utilities;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedOfflineAuthenticationService : RetryableStubbedService, IOfflineAuthenticationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set only by the constructor. Every method uses it without a null check, so a null
        /// dependency fails on first use.
        /// </summary>
        private readonly IUserAuthenticationService _userAuthenticationService;

        public StubbedOfflineAuthenticationService(IUserAuthenticationService userAuthenticationService)
        {
            _userAuthenticationService = userAuthenticationService;
        }

        #region StartTwoFactorAuthetication

        public TwoFactorAuthenticationTypes StartTwoFactorAuthentication(string username, string ip, WhitelistComponent wlComponent)
        {
            Logger.Trace("StartTwoFactorAuthentication - forwarding to IUserAuthenticationService");

            var startTwoFactorAuthenticationResult = _userAuthenticationService.StartTwoFactorAuthentication(username, ip, wlComponent);
            return startTwoFactorAuthenticationResult;
        }

        public Start2FaResult StartTwoFactorAuthenticationWithPush(string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            Logger.Trace("StartTwoFactorAuthenticationWithPush - forwarding to StartTwoFactorAuthentication");

            // Calls the non-push method, so whitelist handling is identical and pushComponent is
            // dropped.
            var startTwoFactorAuthenticationResult = StartTwoFactorAuthentication(username, ip, wlComponent);
            return new Start2FaResult(startTwoFactorAuthenticationResult);
        }

        #endregion


        #region GetAuthenticationTypes

        public TwoFactorAuthenticationTypes GetAuthenticationTypes(string username)
        {
            Logger.Trace("GetAuthenticationTypes - forwarding to IUserAuthenticationService");

            var getAuthenticationTypesResult = _userAuthenticationService.GetAuthenticationTypes(username);
            return getAuthenticationTypesResult;
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypesWithPush(string username)
        {
            Logger.Trace("GetAuthenticationTypesWithPush - forwarding to IUserAuthenticationService");

            var getAuthenticationTypesResult = _userAuthenticationService.GetAuthenticationTypesWithPush(username);
            return getAuthenticationTypesResult;
        }

        #endregion


        #region Authentication

        public AuthenticateAndSyncResult AuthenticateAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps, string username, string computername, string otp, string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent)
        {
            Logger.Trace("Authenticate - forwarding to IUserAuthenticationService");

            // Only username, otp, computername, callerName, machineName and mrkComponent are
            // passed on. lastUsedOfflineOtps and offlineOtpsHashSalt are not used.
            var authResult = _userAuthenticationService.Authenticate(username, otp, computername, callerName, machineName, mrkComponent);
            // Both sync fields are always null, so callers must accept a successful result that
            // carries no offline hashes and no recovery key.
            return new AuthenticateAndSyncResult
            {
                AuthenticationResult = authResult,
                OfflineOtpHashes = null,
                MasterRecoveryKey = null
            };
        }

        public PushChallengeAndSyncResult CheckPushChallengeAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps, string username, string pushChallengeId, string offlineCacheKey, string computername, string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent)
        {
            // Only the username and challenge id are forwarded. Unlike the other methods, this one
            // writes no trace log entry.
            var checkPushResult = _userAuthenticationService.CheckPushChallenge(username, pushChallengeId);
            return new PushChallengeAndSyncResult
                {
                    PushChallengeResult = checkPushResult,
                    OfflineOtpHashes = null,
                    MasterRecoveryKey = null
                };
        }

        #endregion
    }
}
