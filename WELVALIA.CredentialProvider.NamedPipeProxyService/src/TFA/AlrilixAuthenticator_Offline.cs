/*
 * Answers every authenticator request from a local offline cache instead of a server. The cache
 * holds machine and global config, per-user authentication types, OTP hashes, MRK data and FIDO
 * credentials. StartTwoFactorAuthentication picks between granting access without 2FA, denying, or
 * offering the cached factors, based on the usage scenario and the cached offline mode.
 * Authenticate and MakeAssertion then verify what the user enters against the same cache. Every
 * cache call is wrapped so that a failure is recorded in the shared warnings collector under its
 * own fail code. Successful checks, and logins that carry a realm, are handed to the auto-sync
 * object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Services;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Fido;
using WELVALIA.Utilities.Config;
using ApiDTOs = WELVALIA.Services.Interfaces.ApiDTOs;


namespace WELVALIA.CredentialProvider.NamedPipeProxyService.TFA
{
    class AlrilixAuthenticator_Offline : IAuthenticator
    {
        /// <summary>
        /// Static logger, shared by all instances of this authenticator.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A single static FIDO proxy, shared by all instances. It builds assertion options in
        /// Start2FaCacheMode and verifies assertions in MakeAssertion.
        /// </summary>
        private static IFidoCP _fidoProxy = new FidoProxyCP();

        /// <summary>
        /// Receives the fail codes from every wrapped cache call and from the missing-config
        /// checks.
        /// </summary>
        private WarningsCollector warningsCollector;
        /// <summary>
        /// Chooses which branch of StartTwoFactorAuthentication applies: Standard,
        /// UnlockWorkstation or UAC.
        /// </summary>
        private CredentialProviderUsageScenario cpUsageScenario;
        /// <summary>
        /// Passed along with every per-user cache call and with each auto-sync entry.
        /// </summary>
        private ImpersonationParams impersonationParams;
        private IOfflineOtpCache cache;
        /// <summary>
        /// Sent to the OTP check and to auto-sync after a successful credential check; it may be
        /// null, which the log shows as "NULL".
        /// </summary>
        private string sid;
        /// <summary>
        /// Holds the informational message for the user; Start2FaCacheMode may call Set on it more
        /// than once in one run.
        /// </summary>
        private CacheInfo cacheInfo;
        /// <summary>
        /// Queues user data for later syncing: the realm on any 2FA start that has one, and the
        /// credential plus sid after an MRK or OTP success.
        /// </summary>
        private OfflineCacheAutoSync autoSync;
        private bool showOffline;


        public AlrilixAuthenticator_Offline(WarningsCollector warningsCollector, CredentialProviderUsageScenario cpUsageScenario, ImpersonationParams impersonationParams, IOfflineOtpCache cache, string sid, CacheInfo cacheInfo, OfflineCacheAutoSync autoSync)
        {
            this.warningsCollector = warningsCollector;
            this.cpUsageScenario = cpUsageScenario;
            this.impersonationParams = impersonationParams;
            this.cache = cache;
            this.sid = sid;
            this.cacheInfo = cacheInfo;
            this.autoSync = autoSync;

            // Read only once, when the object is built, with a default of false, so later changes
            // to the setting don't reach an instance that already exists.
            showOffline = Helper.GetBooleanSetting("ShowOffline", false, false);
        }

        /// <summary>
        /// Reads the machine config for the given credential provider type from the cache; a null
        /// result is reported under a separate code from a failing read.
        /// </summary>
        public ApiDTOs.ComponentSettings GetComponentSettings(string componentType, Dictionary<string, string> additionalParams)
        {
            var r = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_MACHINE_CONFIG, () =>
            {
                return cache.GetMachineConfig(componentType.ToCredentialProviderType());              
            });

            // A null result means no machine config is stored locally. The call records
            // MISSING_MACHINE_CONFIG and then throws, so callers such as the DenyAccess branch
            // abort instead of working with defaults.
            if (r == null)
            {
                Logger.Error("The machine settings are not locally available");
                warningsCollector.AddFail(WarningFails.MISSING_MACHINE_CONFIG);
                throw new Exception("Unable to get machine config");
            }
            return r;
        }

        /// <summary>
        /// Works like GetComponentSettings but for the global settings.
        /// StartTwoFactorAuthentication calls it first, so a missing global config stops 2FA before
        /// any scenario or mode is checked.
        /// </summary>
        public ApiDTOs.LocalLoginSettings GetGlobalSettings(string componentType)
        {
            var globalConfig = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_GLOBAL_CONFIG, () =>
            {
                return cache.GetGlobalConfig(componentType.ToCredentialProviderType());            
            });

            if (globalConfig == null)
            {
                Logger.Debug("Missing global config for {0} credential provider", componentType);
                warningsCollector.AddFail(WarningFails.MISSING_GLOBAL_CONFIG);
                throw new Exception("Missing global config");
            }
            return globalConfig;
        }

        /// <summary>
        /// Deliberately empty: in offline mode no statistics event is sent anywhere.
        /// </summary>
        public void SendAuthenticationStatisticsEvent(string username, bool authenticated, string componentType)
        {
        }

        public ApiDTOs.StartTwoFactorResult StartTwoFactorAuthentication(UserAndRealm user, string ip, bool sendSms, bool sendPush, string componentType, bool confirmingEnrollment)
        {
            // Confirming an enrollment has to be done online, so this throws before anything is
            // logged or read.
            if (confirmingEnrollment)
            {
                ThrowSelfEnrollmentNotSupported();
            }

            Logger.Debug("Offline starting 2FA for user '{0}'", user);

            ApiDTOs.LocalLoginSettings ls = GetGlobalSettings(componentType);

            //this will store the realm on the first login - then it will be available in offline mode
            if (user.Realm != null)
            {
                // The credential and sid are null here because only the realm is being recorded; a
                // successful credential check later adds a full entry.
                autoSync.Add(user.ToUserKey(), null, null, impersonationParams, user.Realm);
            }

            // The Standard case sits after default, and the other cases jump to it with goto case.
            // Unlock and UAC only skip 2FA when their own switch is off; otherwise they continue
            // into the same offline-mode checks as Standard. ScreenLockEnabled and UACEnabled must
            // have values, because .Value on an empty nullable throws InvalidOperationException.
            switch (cpUsageScenario)
            {
                case CredentialProviderUsageScenario.UnlockWorkstation:
                    if (!ls.ScreenLockEnabled.Value)
                    {
                        Logger.Debug("2FA disabled for workstation unlock, allowing access");
                        return ResultUtils.CreateResultWithout2FA();
                    }
                    //else continue to standard login
                    goto case CredentialProviderUsageScenario.Standard;

                case CredentialProviderUsageScenario.UAC:
                    if (!ls.UACEnabled.Value)
                    {
                        Logger.Debug("2FA disabled for UAC, allowing access");
                        return ResultUtils.CreateResultWithout2FA();
                    }
                    //else continue
                    goto case CredentialProviderUsageScenario.Standard;

                default:
                    Logger.Error("Unknown usage scenario: {0}", cpUsageScenario);
                    throw new NotSupportedException(string.Format("Unknown usage scenario: {0}", cpUsageScenario.ToString()));

                case CredentialProviderUsageScenario.Standard:
                    // AllowAccess grants entry at once, without reading the user cache or checking
                    // the realm.
                    if (ls.OfflineMode == ApiDTOs.OfflineOTPMode.AllowAccess)
                    {
                        Logger.Debug("Offline mode is {0}, allowing access", ls.OfflineMode.GetStringValue());
                        return ResultUtils.CreateResultWithout2FA();
                    }
                    else if (ls.OfflineMode == ApiDTOs.OfflineOTPMode.DenyAccess || ls.OfflineMode == ApiDTOs.OfflineOTPMode.Cache)
                    {
                        // Used by both DenyAccess and Cache mode. A cache with no users at all is
                        // treated as not yet set up: a cache-not-initialized warning is recorded
                        // and access is granted without 2FA rather than locking everyone out.
                        bool isUserCacheEmpty = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.CHECKING_IF_USER_CACHE_EMPTY, () =>
                        {
                            return cache.IsUserCacheEmpty();
                        });
                        if (isUserCacheEmpty)
                        {
                            Logger.Debug("There is no user in the offline cache");
                            warningsCollector.AddCacheNotInitialized();
                            return ResultUtils.CreateResultWithout2FA();
                        }

                        // From this point the user must have a realm; a user without one gets the
                        // same "user not found" error as one who was never cached.
                        CheckHasRealm(user);
                        CachedAuthenticationTypes cachedAuthTypes = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_AUTHENTICATION_TYPES, () =>
                        {
                            return cache.GetAuthenticationTypes(user.ToUserKey(), impersonationParams);                        
                        });
                        // A null result means this user has never signed in on this machine, so
                        // there is nothing to verify against.
                        if (cachedAuthTypes == null)
                        {
                            Logger.Debug("User {0} has never signed in", user);
                            throw new ExternalComponentException(MessageConstants.ErrorOfflineUserNotFound);
                        }

                        // DenyAccess still lets in users who are cached with no 2FA at all, but
                        // only when the machine config allows non-2FA users; everyone else,
                        // including users who do have 2FA, falls through to the deny exception.
                        if (ls.OfflineMode == ApiDTOs.OfflineOTPMode.DenyAccess)
                        {
                            if (!cachedAuthTypes.TwoFactorAuthEnabled)
                            {
                                Logger.Debug("Offline mode is {0}, user does not have any authentication types", ls.OfflineMode.GetStringValue());
                                //this user logged in before and didn't have any 2fa credentials, so they should be whitelisted
                                var s = GetComponentSettings(componentType, null);
                                if (s.AllowNon2FaUsers.Value)
                                {
                                    Logger.Debug("Non-2FA users allowed, returning whitelisted");
                                    return ResultUtils.CreateResultWithout2FA();
                                }
                                //else deny
                            }
                            Logger.Debug("Offline mode is {0}, denying access", ls.OfflineMode.GetStringValue());
                            throw new ExternalComponentException(MessageConstants.ErrorOfflineModeDenyAccess);
                        }

                        if (ls.OfflineMode == ApiDTOs.OfflineOTPMode.Cache)
                        {
                            return Start2FaCacheMode(user, cachedAuthTypes, ls.AllowWithNotPossibleCredentials.Value);
                        }

                        // Only reachable if the mode changes between checks, because the outer
                        // condition admits only DenyAccess and Cache.
                        throw new Exception("Unhandled mode");
                    }
                    else
                    {
                        Logger.Error("Unknown offline mode: {0}", ls.OfflineMode.GetStringValue());
                        throw new NotSupportedException(string.Format("Unknown offline mode: {0}", ls.OfflineMode.GetStringValue()));
                    }

            }
        }

        /// <summary>
        /// Checks the credential in a fixed order: first the OTP lockout, then the credential as an
        /// MRK, then as an offline OTP. Only the OTP path can return Authenticated = false without
        /// throwing.
        /// </summary>
        public AuthResult Authenticate(UserAndRealm user, string credential, string componentType, bool generateSelfEnrollmentKey)
        {
            if (generateSelfEnrollmentKey)
            {
                ThrowSelfEnrollmentNotSupported();
            }

            CheckHasRealm(user);

            Logger.Debug("Offline authenticating user '{0}, {1}'", user, sid ?? "NULL");

            CachedAuthenticationTypes authTypes = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_AUTHENTICATION_TYPES, () =>
            {
                return cache.GetAuthenticationTypes(user.ToUserKey(), impersonationParams);            
            });
            if (authTypes == null)
            {
                throw new Exception("Unable to get authentication types.");
            }

            //OTP limit
            if (authTypes.AllTwoFaTypes.SoftTokens || authTypes.AllTwoFaTypes.HardTokens)
            {
                bool? limitReached = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.CHECKING_OTP_FAILURES_LIMIT, () =>
                {
                    return cache.CheckOtpFailuresLimit(user.ToUserKey(), impersonationParams);
                });
                if (limitReached != null && limitReached.Value)
                {
                    Logger.Debug("Too many OTP failures (offline login is locked)");
                    throw new ExternalComponentException(MessageConstants.ErrorOfflineLock);
                }
            }

            //MRK
            var retMrk = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.CHECKING_MRK_OFFLINE, () =>
            {
                return cache.CheckMrkOffline(user.ToUserKey(), credential, impersonationParams);
            });
            if (retMrk.Result == CheckMrkResult.State.Success)
            {
                Logger.Debug("MRK is valid");
            
                autoSync.Add(user.ToUserKey(), credential, sid, impersonationParams, user.Realm);

                return new AuthResult()
                {
                    Authenticated = true,
                };
            }

            bool authenticated = false;

            var resultOtp = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.CHECKING_OTP_OFFLINE, () =>
            {
                return cache.CheckOtpOffline(user.ToUserKey(), credential, sid, impersonationParams);
            });

            // UserNotCached and EmptyCache throw with their own messages, Success and InvalidOtp
            // set the flag, and any other state throws with its numeric value. For example, a
            // matching hash with 3 items left logs "3 items remaining" and returns Authenticated =
            // true.
            switch (resultOtp.Result)
            {
                case CheckOtpResult.State.UserNotCached:
                    //user has never signed in, never was cached
                    Logger.Debug("User {0} has never signed in", user);
                    throw new ExternalComponentException(MessageConstants.ErrorOfflineUserNotFound);

                case CheckOtpResult.State.Success:
                    //the hash was found
                    Logger.Debug("OTP is valid (there are {0} items remaining in the offline pool)", resultOtp.Remains);

                    autoSync.Add(user.ToUserKey(), credential, sid, impersonationParams, user.Realm);
                    
                    authenticated = true;
                    break;

                case CheckOtpResult.State.InvalidOtp:
                    //the hash was not found
                    Logger.Debug("OTP is invalid (hash was not found)");
                    
                    // A wrong OTP is reported as a normal failed result, not an exception, so the
                    // caller can ask again.
                    authenticated = false;
                    break;

                case CheckOtpResult.State.EmptyCache:
                    //the cache pool size is 0
                    Logger.Debug("Offline cache is empty");
                    throw new ExternalComponentException(MessageConstants.ErrorOfflineCacheEmpty);

                default:
                    throw new NotSupportedException(string.Format("Invalid CheckOtpResult state ({0})", (int)resultOtp.Result));
            }

            return new AuthResult()
            {
                Authenticated = authenticated,
            };
        }

        /// <summary>
        /// Push can't reach a phone while offline, so after the realm check every challenge is
        /// reported Declined and pushChallengeId is only logged.
        /// </summary>
        public PushChallengeResult CheckPushChallenge(UserAndRealm user, string pushChallengeId, string componentType, bool generateSelfEnrollmentKey)
        {
            if (generateSelfEnrollmentKey)
            {
                ThrowSelfEnrollmentNotSupported();
            }

            CheckHasRealm(user);

            Logger.Trace("Offline checking push challenge id '{0}, {1}'", user, pushChallengeId ?? "NULL");
            return new PushChallengeResult()
            {
                Result = PushChallengeRes.Declined,
            };
        }

        /// <summary>
        /// Verifies a FIDO client response against the FIDO credentials and config stored in the
        /// cache. Any exception inside the try, including ExternalComponentException and failed
        /// cache reads, is logged and replaced by the single FidoFail message.
        /// </summary>
        public AuthResult MakeAssertion(UserAndRealm user, string clientResponse, string componentType, bool generateSelfEnrollmentKey)
        {
            if (generateSelfEnrollmentKey)
            {
                ThrowSelfEnrollmentNotSupported();
            }

            CheckHasRealm(user);

            Logger.Debug("Making MakeAssertion for user user {0} (clientResponse: {1}) with cache building", user, clientResponse);

            try
            {
                var fidoData = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_FIDO_CREDENTIALS, () =>
                {
                    return cache.GetFido(user.ToUserKey(), impersonationParams);
                });

                var settings = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_FIDO_CONFIG, () =>
                {
                    return cache.GetFidoConfig();
                });

                var res = _fidoProxy.MakeAssertion(fidoData.Credentials, settings.Origin, settings.MetadataServiceAccessToken, clientResponse);

                // The counter returned by the proxy is stored only after a successful assertion,
                // so failed attempts leave the cached FIDO state as it was.
                if (res.AuthResult.Authenticated)
                {
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.CHECKING_MRK_OFFLINE, () =>
                    {
                        cache.SetUsedFido(user.ToUserKey(), res.FidoCounter, impersonationParams);
                    });
                }

                return res.AuthResult;

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fido failed.");
                throw new ExternalComponentException(MessageConstants.FidoFail);                
            }
        }

        /// <summary>
        /// Registering new FIDO credentials needs the server, so this always throws before the
        /// realm check and before the return.
        /// </summary>
        public string MakeCredentialOptions(UserAndRealm user, string displayName, string componentType)
        {
            ThrowFidoNotSupported();
            CheckHasRealm(user);
            return null;
        }

        public ApiDTOs.SelfEnrollment_Result SelfEnroll(UserAndRealm user, string selfEnrollmentKey, ApiDTOs.SelfEnrollment_UserInput userInput, string componentType)
        {
            //this should never be called
            ThrowSelfEnrollmentNotSupported();

            CheckHasRealm(user);

            return null;
        }

        /// <summary>
        /// Offline there is nothing to check a number against, so every phone number is reported
        /// Invalid.
        /// </summary>
        public ApiDTOs.PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName)
        {
            return new ApiDTOs.PhoneNumberResult()
            {
                Status = ApiDTOs.PhoneNumberStatus.Invalid,
            };
        }

        /// <summary>
        /// Builds the Cache-mode result. AllTwoFaTypes reports the user's full cached set, while
        /// SuccessfulTwoFaTypes comes from a clone with SMS and push cleared, minus FIDO if its
        /// options can't be built. Before returning, it may set a message on cacheInfo.
        /// </summary>
        private ApiDTOs.StartTwoFactorResult Start2FaCacheMode(UserAndRealm user, CachedAuthenticationTypes cachedAuthTypes, bool allowWithNotPossibleCredentials)
        {
            //SMS and push can't be available in offline mode
            ApiDTOs.AuthenticationTypes availableAuthTypes = (ApiDTOs.AuthenticationTypes)cachedAuthTypes.AllTwoFaTypes.Clone();
            availableAuthTypes.Sms = false;
            availableAuthTypes.SoftTokensPush = false;

            Logger.Debug("Authentication types usable in offline: {0}", availableAuthTypes);

            // For example, a user whose only factor is SMS has nothing left after the clearing.
            // That user is let in if allowWithNotPossibleCredentials is on; otherwise the
            // OfflineMode_Sms message is set and a result with no usable types is returned,
            // leaving the MRK as the only way in.
            if (cachedAuthTypes.TwoFactorAuthEnabled && !availableAuthTypes.HasAnyEnabled())
            {
                if (allowWithNotPossibleCredentials)
                {
                    Logger.Debug("SMS/Push only users are allowed in offline mode, allowing access");
                    return ResultUtils.CreateResultWithout2FA();
                }

                //SMS and/or Push is not possible in offline mode
                //you can do the MRK (this is the only possibility)
                //or wait online (please)
                Logger.Debug("User has a SMS/Push type of authentication, only MRK is available in offline.");

                string infoMsg = MessageConstants.OfflineModeActive;
                // Picks the most specific message: both SMS and push, then SMS alone, then push
                // alone. If neither is set, the general offline message stays.
                if (cachedAuthTypes.AllTwoFaTypes.Sms && cachedAuthTypes.AllTwoFaTypes.SoftTokensPush)
                {
                    infoMsg = MessageConstants.OfflineMode_SmsAndPush;
                }
                else if (cachedAuthTypes.AllTwoFaTypes.Sms)
                {
                    infoMsg = MessageConstants.OfflineMode_Sms;
                }
                else if (cachedAuthTypes.AllTwoFaTypes.SoftTokensPush)
                {
                    infoMsg = MessageConstants.OfflineMode_Push;
                }

                cacheInfo.Set(infoMsg);
            }
            else
            {
                // Runs when the user has a usable offline factor or has 2FA disabled. The low-pool
                // warning appears only when the cache sets ShowWarn; a null result is ignored.
                var resRemainingOtps = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_REMAINING_OTP_COUNT, () =>
                {
                    return cache.GetRemainingOtpCount(user.ToUserKey(), impersonationParams);
                });
                if (resRemainingOtps != null && resRemainingOtps.ShowWarn)
                {
                    Logger.Debug("There are {0} OTPs remaining in the offline pool", resRemainingOtps.Remains);
                    cacheInfo.Set(string.Format(MessageConstants.WarningOfflineOtpLimitReached, resRemainingOtps.Remains));
                }
            }

            string assertionOptions = null;
            // FIDO assertion options are built only for users with 2FA on and FIDO among their
            // cached types; otherwise assertionOptions stays null.
            if (cachedAuthTypes.TwoFactorAuthEnabled)
            {
                if (cachedAuthTypes.AllTwoFaTypes.FIDO)
                {
                    try
                    {
                        var fidoData = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_FIDO_CREDENTIALS, () =>
                        {
                            return cache.GetFido(user.ToUserKey(), impersonationParams);
                        });

                        var settings = OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_FIDO_CREDENTIALS, () =>
                        {
                            return cache.GetFidoConfig();
                        });                        

                        assertionOptions = _fidoProxy.AssertionOptions(fidoData.Credentials, settings.Settings, settings.Origin, settings.MetadataServiceAccessToken);
                    }
                    catch (Exception ex)
                    {
                        // A failure here doesn't end the start. FIDO is removed from the types the
                        // user may use, and the other factors stay on offer.
                        Logger.Trace(ex, "Unable to start FIDO.");
                        availableAuthTypes.FIDO = false;
                    }
                }
            }

            // Set after any earlier message in this method, when the ShowOffline setting read in
            // the constructor is true.
            if (showOffline)
            {
                cacheInfo.Set(MessageConstants.OfflineModeActive);
            }

            Logger.Debug("Start2Fa returns result: {0}", availableAuthTypes);
            return new ApiDTOs.StartTwoFactorResult()
            {
                TwoFactorAuthEnabled = cachedAuthTypes.TwoFactorAuthEnabled,
                AllTwoFaTypes = cachedAuthTypes.AllTwoFaTypes,
                SuccessfulTwoFaTypes = availableAuthTypes,
                AssertionOptions = assertionOptions,
            };
        }

        /// <summary>
        /// Logs the attempt and always throws, so callers never reach the code that follows the
        /// call.
        /// </summary>
        private void ThrowSelfEnrollmentNotSupported()
        {
            Logger.Debug("Trying to use self-enrollment in offline mode");
            throw new ExternalComponentException("Self-enrollment is not supported in offline mode");
        }

        /// <summary>
        /// Used only by MakeCredentialOptions; it always throws.
        /// </summary>
        private void ThrowFidoNotSupported()
        {
            Logger.Debug("Trying to FIDO in offline mode");
            throw new ExternalComponentException("FIDO is not supported in offline mode");
        }

        /// <summary>
        /// The realm is needed for all further per-user offline operations. A missing one is
        /// reported with the same "user not found" message as an uncached user, so both cases look
        /// alike to the caller.
        /// </summary>
        private void CheckHasRealm(UserAndRealm user)
        {
            if (user.Realm == null)
            {
                Logger.Trace("Realm not filled in, cannot do any further operations");
                throw new ExternalComponentException(MessageConstants.ErrorOfflineUserNotFound);
            }
        }
    }
}
