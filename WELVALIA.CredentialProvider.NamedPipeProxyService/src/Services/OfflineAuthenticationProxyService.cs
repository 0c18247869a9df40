/*
 * Answers credential provider requests from a local offline cache instead of a remote service.
 * Enabled and AllowNon2FaUsers read the cached machine config. Start2Fa combines the cached global
 * config with the user's cached authentication types to decide whether to let the user in, ask for
 * a second factor or refuse. Authenticate checks the entered code as a cached OTP and, for local
 * providers, as an MRK. Each cache call is wrapped in
 * OfflineCacheErrorHandling.WithWarningsCollecting with its own WarningFails code. Users who reach
 * Start2Fa past the config check, or who authenticate successfully, are passed to the shared
 * auto-sync object.
 */
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Errors;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Shared.Settings;
using WELVALIA.Utilities.Enums;
using NLog;
using System;
using WELVALIA.Utilities.Config;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Services
{
    public class OfflineAuthenticationProxyService : IAuthenticationProxyService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The field is static but assigned in the constructor, so each new instance replaces the
        /// auto-sync object that all instances use.
        /// </summary>
        private static OfflineCacheAutoSync _autoSync;
        private IOfflineOtpCache _cache;

        /// <summary>
        /// This is read once at construction from the ShowOffline setting and defaults to false.
        /// When true, Start2FaCacheMode returns the offline-mode message instead of a plain types
        /// response.
        /// </summary>
        private bool showOffline;

        public OfflineAuthenticationProxyService(IOfflineOtpCache cache, OfflineCacheAutoSync autosync)
        {
            _cache = cache;
            _autoSync = autosync;
            Logger.Trace("Instantiating authentication offline proxy service");

            showOffline = Helper.GetBooleanSetting("ShowOffline", false, false);
        }

        public EnabledResponse Enabled(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            Logger.Debug("Offline determining if authentication proxy service is enabled (type:{0})", cpType);

            try
            {
                var machineCfg = OfflineCacheErrorHandling.WithWarningsCollecting(
                    warningsCollector, WarningFails.GET_MACHINE_CONFIG, () => _cache.GetMachineConfig(cpType));

                // A null machine config means nothing is cached for this provider type. That is
                // reported as a fatal error plus a MISSING_MACHINE_CONFIG fail, not as disabled.
                if (machineCfg != null)
                {
                    Logger.Trace("Offline proxy returning enabled = {0}", machineCfg.Enabled);
                    return new EnabledResponse(machineCfg.Enabled);
                }
                else
                {
                    Logger.Error("The machine settings are not locally available");
                    warningsCollector.AddFail(WarningFails.MISSING_MACHINE_CONFIG);

                    return new EnabledResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }
            }
            catch (Exception e)
            {
                Logger.Error("EnabledResponse exception: {0}", e.Message);
                return new EnabledResponse(ErrorEnum.Fatal, e.Message);
            }
        }

        /// <summary>
        /// Builds the second-factor prompt for a user who must be checked against the cache. The
        /// checks run in order, and the first one that applies returns: an unknown user, then types
        /// that cannot be used offline, then a low OTP pool warning, then the showOffline message,
        /// and otherwise a plain response with the user's types. Because the pool check comes
        /// before showOffline, the pool warning wins when both apply.
        /// </summary>
        private Start2FaWithPushResponse Start2FaCacheMode(string username, ImpersonationParams impersonationParams, WarningsCollector warningsCollector)
        {
            var userAuthTypes = OfflineCacheErrorHandling.WithWarningsCollecting(
                warningsCollector, WarningFails.GET_AUTHENTICATION_TYPES,
                () => _cache.GetAuthenticationTypes(username, impersonationParams));

            if (userAuthTypes is null)
            {
                Logger.Debug("User {0} has never signed in", username);

                // An unknown user is reported as NeverConnected, with a cache-not-initialized
                // warning, only when the cache holds no users at all. Otherwise the user is simply
                // not cached and gets OfflineUserNotFound.
                var cacheIsEmpty = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.CHECKING_IF_USER_CACHE_EMPTY, () => _cache.IsUserCacheEmpty());
                if (cacheIsEmpty)
                {
                    warningsCollector.AddCacheNotInitialized();
                    Logger.Debug("There is no user in the offline cache");

                    return new Start2FaWithPushResponse(ErrorEnum.NeverConnected,
                        MessageConstants.WarningNotInitialized);
                }
                else
                {
                    return new Start2FaWithPushResponse(ErrorEnum.OfflineUserNotFound,
                        MessageConstants.ErrorOfflineUserNotFound);
                }
            }

            // For example, Sms|Push with no Mrk, OfflineMRK or Bypass2FA cannot be used offline.
            // That picks OfflineMode_SmsAndPush and returns the flags Sms|Push|OfflineMrkOnly with
            // ErrorEnum.None, so the call is not treated as an error. If the types include neither
            // Sms nor Push, the generic OfflineModeActive message stays.
            if (!AuthenticationInOfflineModePossible(userAuthTypes.Value))
            {
                Logger.Debug("User has a SMS/Push type of authentication, only MRK is available in offline.");

                string msg = MessageConstants.OfflineModeActive;
                if (userAuthTypes.Value.HasFlag(TwoFactorAuthenticationTypes.Sms) && userAuthTypes.Value.HasFlag(TwoFactorAuthenticationTypes.Push))
                {
                    msg = MessageConstants.OfflineMode_SmsAndPush;
                }
                else if (userAuthTypes.Value.HasFlag(TwoFactorAuthenticationTypes.Sms))
                {
                    msg = MessageConstants.OfflineMode_Sms;
                }
                else if (userAuthTypes.Value.HasFlag(TwoFactorAuthenticationTypes.Push))
                {
                    msg = MessageConstants.OfflineMode_Push;
                }

                return new Start2FaWithPushResponse(ErrorEnum.None, msg)
                { TwoFactorAuthenticationType = userAuthTypes.Value | TwoFactorAuthenticationTypes.OfflineMrkOnly };
            }

            // Only users whose types can be used offline reach this point. A null result skips the
            // low-pool warning.
            var remaining = OfflineCacheErrorHandling.WithWarningsCollecting(
                warningsCollector, WarningFails.GET_REMAINING_OTP_COUNT,
                () => _cache.GetRemainingOtpCount(username, impersonationParams));

            if (remaining != null && remaining.ShowWarn)
            {
                Logger.Debug("There are {0} OTPs remaining in the offline pool", remaining.Remains);
                // The cache decides ShowWarn, and string.Format puts the remaining count into the
                // warning text.
                return new Start2FaWithPushResponse(ErrorEnum.None,
                    string.Format(MessageConstants.WarningOfflineOtpLimitReached, remaining.Remains))
                { TwoFactorAuthenticationType = userAuthTypes.Value };
            }

            if (showOffline)
            {
                return new Start2FaWithPushResponse(ErrorEnum.None, MessageConstants.OfflineModeActive)
                { TwoFactorAuthenticationType = userAuthTypes.Value };
            }

            Logger.Debug("Start2Fa returns result: {0}", userAuthTypes);
            return new Start2FaWithPushResponse(userAuthTypes.Value);
        }

        public Start2FaWithPushResponse Start2Fa(string username, string ip, CredentialProviderType cpType, CredentialProviderUsageScenario cpUsageScenario, ImpersonationParams impersonationParams, WarningsCollector warningsCollector, bool noSend = false)
        {
            Logger.Debug("Offline starting 2FA for user '{0}'", username ?? "NULL");

            try
            {
                var globalCfg = OfflineCacheErrorHandling.WithWarningsCollecting(
                    warningsCollector, WarningFails.GET_GLOBAL_CONFIG,
                    () => _cache.GetGlobalConfig(cpType));

                // When the global config is missing, the method returns Fatal with a
                // MISSING_GLOBAL_CONFIG fail, before the user is added to auto-sync.
                if (globalCfg is null)
                {
                    Logger.Debug("Missing global config for {0} credential provider", cpType);
                    warningsCollector.AddFail(WarningFails.MISSING_GLOBAL_CONFIG);

                    return new Start2FaWithPushResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }

                // The user is registered for auto-sync with no OTP and no SID before any scenario
                // check. Users who are let through without 2FA below are therefore registered too.
                _autoSync.Add(username, null, null, impersonationParams);

                switch (cpUsageScenario)
                {
                    // Unlock and UAC differ only in which config flag skips 2FA. When 2FA is
                    // enabled for them, goto case runs the Standard offline-mode handling. A
                    // response with the Null type is the "allowing access" result.
                    case CredentialProviderUsageScenario.UnlockWorkstation:
                        if (!globalCfg.ScreenLockEnabled)
                        {
                            Logger.Debug("2FA disabled for workstation unlock, allowing access");
                            return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.Null);
                        }
                        goto case CredentialProviderUsageScenario.Standard;

                    case CredentialProviderUsageScenario.UAC:
                        if (!globalCfg.UACEnabled)
                        {
                            Logger.Debug("2FA disabled for UAC, allowing access");
                            return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.Null);
                        }
                        goto case CredentialProviderUsageScenario.Standard;

                    case CredentialProviderUsageScenario.Standard:
                        switch (globalCfg.OfflineMode)
                        {
                            // AllowEveryone grants access without looking up the user.
                            case OfflineOTPMode.AllowEveryone:
                                Logger.Debug("Offline mode is {0}, allowing access", globalCfg.OfflineMode.GetStringValue());
                                return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.Null);

                            // The lookup has three outcomes. None (no 2FA configured) returns
                            // None. Any other cached value goes to Start2FaCacheMode, which
                            // fetches the types again. Null means the user is not cached: a
                            // nullable compared with None is false for null, so null reaches the
                            // final branch and access is denied.
                            case OfflineOTPMode.AllowEveryoneWith2FA:
                                var auth2FaInOffline = OfflineCacheErrorHandling.WithWarningsCollecting(
                                    warningsCollector, WarningFails.GET_AUTHENTICATION_TYPES,
                                    () => _cache.GetAuthenticationTypes(username, impersonationParams));

                                if (auth2FaInOffline == TwoFactorAuthenticationTypes.None)
                                {
                                    Logger.Debug("Offline mode is {0}, but not denying access for user without 2FA for now", globalCfg.OfflineMode.GetStringValue());
                                    return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.None);
                                }
                                else if (auth2FaInOffline.HasValue)
                                {
                                    Logger.Debug("Offline mode is {0}, asking user for the second factor", globalCfg.OfflineMode.GetStringValue());
                                    return Start2FaCacheMode(username, impersonationParams, warningsCollector);
                                }
                                else
                                {
                                    Logger.Debug("Offline mode is {0}, denying access", globalCfg.OfflineMode.GetStringValue());
                                    return new Start2FaWithPushResponse(ErrorEnum.OfflineModeDenyAccess, MessageConstants.ErrorOfflineModeDenyAccess);
                                }

                            // Default mode grants access only when the user's types are known,
                            // cannot be used offline, and AllowWithNotPossibleCredentials is set.
                            // All other users go to Start2FaCacheMode, which handles unknown users
                            // and SMS/Push-only users with their own messages.
                            case OfflineOTPMode.Default:
                                var authenticationTypesForUser = OfflineCacheErrorHandling.WithWarningsCollecting(
                                    warningsCollector, WarningFails.GET_AUTHENTICATION_TYPES,
                                    () => _cache.GetAuthenticationTypes(username, impersonationParams));

                                if (authenticationTypesForUser.HasValue && !AuthenticationInOfflineModePossible(authenticationTypesForUser.Value)
                                    && globalCfg.AllowWithNotPossibleCredentials)
                                {
                                    Logger.Debug("SMS/Push only users are allowed in offline mode, allowing access");
                                    return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.Null);
                                }

                                return Start2FaCacheMode(username, impersonationParams, warningsCollector);

                            // Unknown enum values throw NotSupportedException. The catch below
                            // turns it into a Fatal response.
                            default:
                                Logger.Error("Unknown offline mode: {0}", globalCfg.OfflineMode.GetStringValue());
                                throw new NotSupportedException(string.Format("Unknown offline mode: {0}", globalCfg.OfflineMode.GetStringValue()));
                        }

                    // An unrecognised usage scenario also throws NotSupportedException and ends up
                    // as a Fatal response.
                    default:
                        Logger.Error("Unknown usage scenario: {0}", cpUsageScenario.ToString());
                        throw new NotSupportedException(string.Format("Unknown usage scenario: {0}", cpUsageScenario.ToString()));
                }
            }
            catch (Exception e)
            {
                Logger.Error("Start2Fa exception: {0}", e.Message);
                return new Start2FaWithPushResponse(ErrorEnum.Fatal, e.Message);
            }
        }

        public AuthenticateResponse Authenticate(string username, string otp, string sid, CredentialProviderType cpType, ImpersonationParams impersonationParams, WarningsCollector warningsCollector)
        {
            Logger.Debug("Offline authenticating user '{0}, {1}'", username ?? "NULL", sid ?? "NULL");

            try
            {
                var authenticationTypes = OfflineCacheErrorHandling.WithWarningsCollecting(
                    warningsCollector, WarningFails.GET_AUTHENTICATION_TYPES,
                    () => _cache.GetAuthenticationTypes(username, impersonationParams));

                // Unlike Start2Fa, a user with no cached types is a failure here. The exception
                // turns into a Fatal response with this message before any OTP is checked.
                if (authenticationTypes is null)
                    throw new Exception("Unable to get authentication types.");

                AuthenticateResponse authenticateResponse;

                // The failure lockout is checked only for users with Mrk or OfflineMRK. A true
                // result returns OfflineLocked without checking the code, and a null result counts
                // as not locked.
                if ((authenticationTypes.Value.HasFlag(TwoFactorAuthenticationTypes.Mrk) || authenticationTypes.Value.HasFlag(TwoFactorAuthenticationTypes.OfflineMRK)))
                {
                    var otpLockTriggered = OfflineCacheErrorHandling.WithWarningsCollecting(
                        warningsCollector, WarningFails.CHECKING_OTP_FAILURES_LIMIT,
                        () => _cache.CheckOtpFailuresLimit(username, impersonationParams));

                    if (otpLockTriggered != null && otpLockTriggered.Value)
                    {
                        Logger.Debug("Too many OTP failures (offline login is locked)");
                        return new AuthenticateResponse(ErrorEnum.OfflineLocked, MessageConstants.ErrorOfflineLock);
                    }
                }

                // The cached OTP check maps to a response by its state. Only Success
                // authenticates, and it registers the user for auto-sync again, this time with the
                // OTP and SID.
                var hashCheckResult = OfflineCacheErrorHandling.WithWarningsCollecting(
                    warningsCollector, WarningFails.CHECKING_OTP_OFFLINE,
                    () => _cache.CheckOtpOffline(username, otp, sid, impersonationParams));

                switch (hashCheckResult.Result)
                {
                    case CheckOtpResult.State.UserNotCached:
                        Logger.Debug("User {0} has never signed in", username);
                        authenticateResponse = new AuthenticateResponse(ErrorEnum.OfflineUserNotFound, MessageConstants.ErrorOfflineUserNotFound);
                        break;
                    case CheckOtpResult.State.Success:
                        Logger.Debug("OTP is valid (there are {0} items remaining in the offline pool)", hashCheckResult.Remains);

                        _autoSync.Add(username, otp, sid, impersonationParams);

                        authenticateResponse = new AuthenticateResponse(true);

                        break;
                    case CheckOtpResult.State.InvalidOtp:
                        Logger.Debug("OTP is invalid (hash was not found)");
                        authenticateResponse = new AuthenticateResponse(ErrorEnum.InvalidOtp, MessageConstants.ErrorOfflineInvalidOtp);
                        break;
                    case CheckOtpResult.State.EmptyCache:
                        Logger.Debug("Offline cache is empty");
                        authenticateResponse = new AuthenticateResponse(ErrorEnum.OfflineCacheEmpty, MessageConstants.ErrorOfflineCacheEmpty);
                        break;
                    // Any other state throws, and the catch turns it into a Fatal response.
                    default:
                        throw new NotSupportedException(string.Format("Invalid CheckOtpResult state ({0})", (int)hashCheckResult.Result));
                }

                // For Local providers only, a failed OTP check gets a second try: the same input
                // string is checked as an MRK. On success the user is added to auto-sync and
                // authenticated. Otherwise the response from the OTP check is returned unchanged,
                // for example InvalidOtp.
                if (!authenticateResponse.Authenticated && cpType == CredentialProviderType.Local)
                {
                    var mrkCheckResult = OfflineCacheErrorHandling.WithWarningsCollecting(
                        warningsCollector, WarningFails.CHECKING_MRK_OFFLINE,
                        () => _cache.CheckMrkOffline(username, otp, impersonationParams));

                    if (mrkCheckResult.Result == CheckMrkResult.State.Success)
                    {
                        Logger.Debug("MRK is valid");

                        _autoSync.Add(username, otp, sid, impersonationParams);

                        return new AuthenticateResponse(true);
                    }
                }

                return authenticateResponse;
            }
            catch (Exception e)
            {
                Logger.Error("Authenticate exception: {0}", e.Message);
                return new AuthenticateResponse(ErrorEnum.Fatal, e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as Enabled, but returns the cached machine config's
        /// AllowNon2FaUsers flag. A missing config gives a Fatal response and a
        /// MISSING_MACHINE_CONFIG fail.
        /// </summary>
        public AllowNon2FaUsersResponse AllowNon2FaUsers(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            Logger.Trace("Offline determining if non-2FA users are allowed (type:{0})", cpType);

            try
            {
                var machineCfg = OfflineCacheErrorHandling.WithWarningsCollecting(
                    warningsCollector, WarningFails.GET_MACHINE_CONFIG, () => _cache.GetMachineConfig(cpType));

                if (machineCfg != null)
                {
                    Logger.Debug("Non-2FA users allowed: {0}", machineCfg.AllowNon2FaUsers);
                    return new AllowNon2FaUsersResponse(machineCfg.AllowNon2FaUsers);
                }
                else
                {
                    Logger.Error("The machine settings are not locally available");
                    warningsCollector.AddFail(WarningFails.MISSING_MACHINE_CONFIG);

                    return new AllowNon2FaUsersResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }
            }
            catch (Exception e)
            {
                Logger.Error("AllowNon2FaUsers exception: {0}", e.Message);
                return new AllowNon2FaUsersResponse(ErrorEnum.Fatal, e.Message);
            }
        }

        /// <summary>
        /// Returns Waiting for every input. It uses the arguments only for logging and never reads
        /// the cache.
        /// </summary>
        public PushChallengeResponse CheckPushChallenge(string username, string challengeId, string offlineCacheKey, string userSID, CredentialProviderType cpType, WarningsCollector warningsCollector, ImpersonationParams impersonationParams)
        {
            Logger.Trace("Offline checking push challenge id '{0}, {1}'", username ?? "NULL", challengeId ?? "NULL");
            return new PushChallengeResponse(PushChallengeRes.Waiting);
        }

        /// <summary>
        /// Returns true when the user has no second factor, or when the flags include Mrk,
        /// OfflineMRK or Bypass2FA. For example, Sms|Mrk gives true, Sms alone gives false, and
        /// None gives true.
        /// </summary>
        private static bool AuthenticationInOfflineModePossible(TwoFactorAuthenticationTypes types)
        {
            return (types == TwoFactorAuthenticationTypes.None ||
                (types.HasFlag(TwoFactorAuthenticationTypes.Mrk) || types.HasFlag(TwoFactorAuthenticationTypes.OfflineMRK) || types.HasFlag(TwoFactorAuthenticationTypes.Bypass2FA)));
        }
    }
}
