/*
 * Runs the second-factor flow by calling the remote authentication API through Connector.Instance.
 * For the windows_login component in cache offline mode, it also keeps a local offline cache in
 * step with the server. StartTwoFactorAuthentication picks a path by usage scenario and writes the
 * server's offline cache key into the shared OfflineCacheKeyResult. Authenticate,
 * CheckPushChallenge and MakeAssertion first read the user's last used offline hashes,
 * recovery-key usage and offline FIDO usage from the cache and send them with the request; on
 * success they write the server's next hashes, recovery key and FIDO data back. Global config from
 * the server also sets Safe Mode registry entries and is copied into the cache, while machine
 * config is fetched once per instance under a lock. Cache read and write failures are logged and
 * recorded as warnings without failing the request, but failures to load config from the server
 * are recorded and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Newtonsoft.Json;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Connector;
using WELVALIA.Utilities.Realms;
using WELVALIA.Utilities.NET4.Reg;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Fido;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Util;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Services;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.TFA
{
    /// <summary>
    /// Holds per-request context from the constructor (scenario, impersonation, cache, SID, offline
    /// cache key). Every method that needs a user first requires a realm, then calls the server
    /// through the error-handling wrappers, so a server failure becomes a fixed fallback result or
    /// an exception from the wrapper.
    /// </summary>
    public class AlrilixAuthenticator_Online : IAuthenticator
    {
        private readonly static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Passed unchanged to AuthenticateAndSync as isAutoSync; no other call reads it.
        /// </summary>
        private bool isAutoSync;
        /// <summary>
        /// Shared sink for offline-cache and config-loading failures, so the caller can report them
        /// after an otherwise successful request.
        /// </summary>
        private WarningsCollector warningsCollector;
        /// <summary>
        /// Chooses the branch in StartTwoFactorAuthentication; any value other than
        /// UnlockWorkstation, UAC or Standard makes that method throw.
        /// </summary>
        private CredentialProviderUsageScenario cpUsageScenario;
        /// <summary>
        /// Passed to every cache read and UpdateUser write for the user.
        /// </summary>
        private ImpersonationParams impersonationParams;
        private IOfflineOtpCache cache;
        /// <summary>
        /// Sent to the server as the salt for offline OTP hashes in all three sync calls.
        /// </summary>
        private string sid;
        /// <summary>
        /// Used only by CheckPushChallenge's sync call. It is separate from the key that
        /// StartTwoFactorAuthentication stores in offlineCacheKeyResult.
        /// </summary>
        private string offlineCacheKey;
        /// <summary>
        /// Output object owned by the caller. StartTwoFactorAuthentication overwrites its
        /// offlineCacheKey member so the caller can read the server's value after the call.
        /// </summary>
        private OfflineCacheKeyResult offlineCacheKeyResult;
        /// <summary>
        /// Forwarded to RegisterComponent when machine config is loaded.
        /// </summary>
        private bool componentStartup;

        /// <summary>
        /// Only stores the arguments; no server or cache call happens until a method is invoked.
        /// </summary>
        public AlrilixAuthenticator_Online(
            bool isAutoSync,
            WarningsCollector warningsCollector,
            CredentialProviderUsageScenario cpUsageScenario,
            ImpersonationParams impersonationParams,
            IOfflineOtpCache cache,
            string sid,
            string offlineCacheKey,
            OfflineCacheKeyResult offlineCacheKeyResult,
            bool componentStartup
            )
        {
            this.isAutoSync = isAutoSync;
            this.warningsCollector = warningsCollector;
            this.cpUsageScenario = cpUsageScenario;
            this.impersonationParams = impersonationParams;
            this.cache = cache;
            this.sid = sid;
            this.offlineCacheKey = offlineCacheKey;
            this.offlineCacheKeyResult = offlineCacheKeyResult;
            this.componentStartup = componentStartup;
        }

        /// <summary>
        /// Guards the lazily loaded componentSettings so concurrent callers trigger at most one
        /// registration at a time.
        /// </summary>
        private object componentSettingsLock = new object();
        /// <summary>
        /// Stays null until the first successful load. If loading throws, it remains null and the
        /// next call tries again.
        /// </summary>
        private ComponentSettings componentSettings = null;

        /// <summary>
        /// The componentType of the first successful call decides the cached settings. Later calls
        /// get that same object whatever type they pass, and additionalParams is not read.
        /// </summary>
        public ComponentSettings GetComponentSettings(string componentType, Dictionary<string, string> additionalParams)
        {
            lock (componentSettingsLock)
            {
                if (componentSettings == null) componentSettings = GetMachineConfig(componentType);
                return componentSettings;
            }
        }

        /// <summary>
        /// Not cached, so each call fetches from the server again. For windows_login it also
        /// rewrites the Safe Mode registry entries and the cached global config.
        /// </summary>
        public LocalLoginSettings GetGlobalSettings(string componentType)
        {
            return GetGlobalConfig(componentType);
        }

        /// <summary>
        /// Returns early without 2FA when the scenario is unlock or UAC and that check is turned
        /// off in global config. Otherwise it starts 2FA on the server, stores the offline cache
        /// key, and for windows_login caches the user's 2FA types.
        /// </summary>
        public StartTwoFactorResult StartTwoFactorAuthentication(UserAndRealm user, string ip, bool sendSms, bool sendPush, string componentType, bool confirmingEnrollment)
        {
            Logger.Debug("Starting 2FA for user '{0}({1})'", user, ip ?? "NULL");

            Logger.Debug("Determining if authentication proxy service is enabled (type: {0})", componentType);
            // Null when the component type does not support global config. In that case the
            // UnlockWorkstation and UAC branches throw, and only Standard can proceed.
            var globalConfig = GetGlobalConfigIfSupported(componentType);

            switch (cpUsageScenario)
            {
                case CredentialProviderUsageScenario.UnlockWorkstation:
                    if (globalConfig == null) throw new Exception("Unable to get global config");
                    // With screen-lock 2FA off, access is granted after an optional
                    // auto-registration call, whose result is discarded.
                    if (!globalConfig.ScreenLockEnabled.Value)
                    {
                        Logger.Debug("2FA disabled for workstation unlock, allowing access");
                        if (user.Realm != null)
                            AutoRegisterOnly(user); //here we run new Api call to trigger auto-registration + help to cache user's account identity in AD.
                        return ResultUtils.CreateResultWithout2FA();
                    }
                    // With screen-lock 2FA on, control continues into the Standard branch and runs
                    // the full 2FA start.
                    goto case CredentialProviderUsageScenario.Standard;
                case CredentialProviderUsageScenario.UAC:
                    if (globalConfig == null) throw new Exception("Unable to get global config");
                    // Same early exit as the unlock branch, driven by the UAC flag instead.
                    if (!globalConfig.UACEnabled.Value)
                    {
                        Logger.Debug("2FA disabled for UAC, allowing access");
                        if (user.Realm != null)
                            AutoRegisterOnly(user); //here we run new Api call to trigger auto-registration + help to cache user's account identity in AD.
                        return ResultUtils.CreateResultWithout2FA();
                    }
                    goto case CredentialProviderUsageScenario.Standard;
                case CredentialProviderUsageScenario.Standard:
                    // Throws "Unknown realm" when the realm is null. The early exits above skip
                    // this check and only skip auto-registration in that case.
                    CheckHasRealm(user);

                    Logger.Debug("Starting 2FA for user {0}", user);
                    var tfaResult = AuthenticatorErrorHandling.WithStart2FAErrorHandling(() =>
                    {
                        var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                        var res = Connector.Instance.ApiService_Authentication.StartTwoFactorAuthentication(user.Realm, user.UserName, ip, sendSms, sendPush, names.UserName, names.MachineName, componentType, confirmingEnrollment, Connector.GetDefaultCompatibility());
                        Logger.Debug("TwoFactorAuthenticationTypes for user {0}: {1}", user, res.SuccessfulTwoFaTypes);
                        return res;
                    });
                    // Overwrites the caller-visible key even when the server returns null, so a
                    // stale key from an earlier attempt does not survive.
                    offlineCacheKeyResult.offlineCacheKey = tfaResult.OfflineCacheKey;

                    if (componentType == "windows_login")
                    {
                        Logger.Debug("Cachingh 2fa types for user {0} ", user);
                        try
                        {
                            // Throwing inside the try only aborts the cache write. The exception
                            // is logged below and the whitelisted result is still returned.
                            if (tfaResult.Whitelisted) throw new Exception("Whitelisted returned, but whitelisting is not supported for WindowsLogin");

                            OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_AUTHENTICATION_TYPES, () =>
                            {
                                // Stores whether 2FA is enabled and the full list of 2FA types, so
                                // the offline path can know the user's methods without the server.
                                // This needs TwoFactorAuthEnabled to have a value.
                                cache.UpdateUser(Conversions.ToUserKey(user), new CachedAuthenticationTypes()
                                {
                                    TwoFactorAuthEnabled = tfaResult.TwoFactorAuthEnabled.Value,
                                    AllTwoFaTypes = tfaResult.AllTwoFaTypes
                                }, impersonationParams);
                            });
                        }
                        catch (Exception e)
                        {
                            // Swallowed so a cache problem does not block the online 2FA start;
                            // the warning collector may already hold SET_AUTHENTICATION_TYPES.
                            Logger.Error(e, "Unable to save user authentication types to offline cache, ignoring.");
                        }
                    }

                    Logger.Info("Expected 2FA type for user '{0}({1})': {2}({3})", user, ip ?? "NULL", tfaResult.SuccessfulTwoFaTypes, tfaResult.PushChallengeId ?? "NULL");
                    return tfaResult;
                default:
                    Logger.Error("Unknown usage scenario: {0}", cpUsageScenario);
                    throw new Exception("Unknown usage scenario");
            }
        }

        /// <summary>
        /// Makes a 2FA start request with SMS and push both off, no IP and the component type fixed
        /// to windows_login. It only registers the user with the server, and the returned result is
        /// ignored.
        /// </summary>
        private void AutoRegisterOnly(UserAndRealm user)
        {
            AuthenticatorErrorHandling.WithStart2FAErrorHandling(() =>
            {
                var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                return Connector.Instance.ApiService_Authentication.StartTwoFactorAuthentication(user.Realm, user.UserName, null, false, false, names.UserName, names.MachineName, "windows_login", false, Connector.GetDefaultCompatibility());
            });
        }

        /// <summary>
        /// Verifies an OTP credential. Without offline caching it makes a plain server call; with
        /// caching it sends local offline usage, receives the next offline material and writes it
        /// back to the cache.
        /// </summary>
        public AuthResult Authenticate(UserAndRealm user, string credential, string componentType, bool generateSelfEnrollmentKey)
        {
            CheckHasRealm(user);

            var globalConfig = GetGlobalConfigIfSupported(componentType);
            // Caching applies only to windows_login with global config present and OfflineMode
            // Cache. Every other case goes to the plain Authenticate call.
            if (!OtpsInOfflineCacheAllowed(componentType, globalConfig))
            {
                Logger.Debug("Authenticating user {0} without cache building", user);
                return AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
                {
                    var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                    var res = Connector.Instance.ApiService_Authentication.Authenticate((UserRealm)user.Realm, user.UserName, credential, names.UserName, names.MachineName, componentType, generateSelfEnrollmentKey);
                    Logger.Debug("Authentication result for user {0}: {1}", user, res.Authenticated);
                    return res;
                }, () => AuthResult.Failure);
            }

            //OTP hashes generated offline
            Logger.Debug("Authenticating user {0} with cache building", user);
            // Each of these three reads returns null on a cache error or when nothing is stored.
            // The null values are still sent to the server.
            var lastHashes = GetLastHashes(warningsCollector, Conversions.ToUserKey(user), impersonationParams);   //if user not cached yet, localOffLinePasswordCount so value will be null
            var mrkUsedOffline = GetMrkUsed(warningsCollector, Conversions.ToUserKey(user), impersonationParams);   //if user not cached yet, localOffLinePasswordCount so value will be null
            var offlineFido = GetFidoUsedOffline(warningsCollector, Conversions.ToUserKey(user), impersonationParams);

            var authResult = AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
            {
                var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                // Sends offline usage along with the OTP, so the server can account for codes,
                // recovery key and FIDO used while offline before issuing new ones.
                var res = Connector.Instance.ApiService_Authentication.AuthenticateAndSync(
                    lastUsedOfflineOtps: lastHashes,
                    mrkUsedOffline: mrkUsedOffline,
                    realm: (UserRealm)user.Realm,
                    username: user.UserName,
                    otp: credential,
                    offlineOtpsHashSalt: sid, //user's AD endpoint SID here;
                    callerName: names.UserName,
                    machineName: names.MachineName,
                    componentType: componentType,
                    isAutoSync: isAutoSync,
                    generateSelfEnrollmentKey: generateSelfEnrollmentKey,
                    componentCompatibility: Connector.GetDefaultCompatibility(),
                    offlineFido: offlineFido);

                Logger.Debug("Authentication result for user {0}: {1}", user, res.AuthenticationResult.Authenticated);
                return res;
            }, () =>
            {
                // Fallback result has only AuthenticationResult set. The cache update below is
                // skipped because Authenticated is false.
                return new AuthenticateAndSyncResult() { AuthenticationResult = AuthResult.Failure };
            });

            // The cache is refreshed only after a successful authentication, so a failed attempt
            // leaves the existing offline data in place.
            if (authResult.AuthenticationResult.Authenticated)
            {
                try
                {
                    // A missing recovery key is only recorded as a warning; the cache update below
                    // still runs with the null value.
                    if (authResult.MasterRecoveryKey?.Key == null)
                    {
                        warningsCollector.AddFail(WarningFails.GET_MRK_FROM_SERVER);
                    }
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_NEXT_HASHES, () =>
                    {
                        // Writes the next hashes, recovery key and FIDO credential list in one
                        // call. When the server returns no FIDO block, a null list is passed.
                        cache.UpdateUser(
                            userKey: Conversions.ToUserKey(user),
                            nextHashes: authResult.OfflineOtpHashes,
                            nextMrkData: authResult.MasterRecoveryKey,
                            nextFidoForCache: authResult.Fido != null ? new FidoCredentialList(authResult.Fido.Credentials) : null,
                            impersonationParams: impersonationParams);
                    });
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_FIDO_CONFIG, () =>
                    {
                        // Runs after UpdateUser and is independent of it. It is still attempted
                        // when the previous write reported a failure, unless that failure threw
                        // out of the try.
                        cache.SetFidoConfig(FidoSettings.FromOfflineFido(authResult.Fido));
                    });
                }
                catch (Exception e)
                {
                    // Cache write errors are logged and the server's authentication result is
                    // returned unchanged.
                    Logger.Error(e, "Unable to save user OTP hashes to offline cache, ignoring.");
                }
            }

            return authResult.AuthenticationResult;
        }

        /// <summary>
        /// Polls a push challenge with the same two paths as Authenticate. A handled server failure
        /// gives DoNotAskAgain rather than a failure result.
        /// </summary>
        public PushChallengeResult CheckPushChallenge(UserAndRealm user, string pushChallengeId, string componentType, bool generateSelfEnrollmentKey)
        {
            CheckHasRealm(user);

            var globalConfig = GetGlobalConfigIfSupported(componentType);
            if (!OtpsInOfflineCacheAllowed(componentType, globalConfig))
            {
                Logger.Debug("Determining if push notification authenticated the user {0} (challenge ID: {1}) without cache building", user, pushChallengeId);
                var res = AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
                {
                    var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                    return Connector.Instance.ApiService_Authentication.CheckPushChallengeNew((UserRealm)user.Realm, user.UserName, pushChallengeId, names.UserName, names.MachineName, componentType, generateSelfEnrollmentKey);
                }, () =>
                {
                    // DoNotAskAgain is the fallback when the wrapper handles an error, so the
                    // caller stops polling instead of retrying.
                    return new PushChallengeResult { Result = PushChallengeRes.DoNotAskAgain };
                });

                Logger.Debug("Push notification check result: {0}", res.Result);
                return res;
            }

            //OTP hashes generated offline
            Logger.Debug("Determining if push notification authenticated the user {0} (challenge ID: {1}) with cache building", user, pushChallengeId);
            var lastHashes = GetLastHashes(warningsCollector, Conversions.ToUserKey(user), impersonationParams);   //if user not cached yet, localOffLinePasswordCount so value will be null
            var mrkUsedOffline = GetMrkUsed(warningsCollector, Conversions.ToUserKey(user), impersonationParams);   //if user not cached yet, localOffLinePasswordCount so value will be null
            var offlineFido = GetFidoUsedOffline(warningsCollector, Conversions.ToUserKey(user), impersonationParams);

            var syncRes = AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
            {
                var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                // Unlike the OTP and FIDO sync calls, this one also sends the offlineCacheKey
                // given to the constructor.
                return Connector.Instance.ApiService_Authentication.CheckPushChallengeAndSyncNew(
                    lastUsedOfflineOtps: lastHashes,
                    mrkUsedOffline: mrkUsedOffline,
                    realm: (UserRealm)user.Realm,
                    username: user.UserName,
                    pushChallengeId: pushChallengeId,
                    offlineCacheKey: offlineCacheKey,
                    offlineOtpsHashSalt: sid, //user's AD endpoint SID here;
                    callerName: names.UserName,
                    machineName: names.MachineName,
                    componentType: componentType,
                    generateSelfEnrollmentKey: generateSelfEnrollmentKey,
                    offlineFido: offlineFido);
            }, () =>
            {
                return new PushChallengeAndSyncResult() { PushChallengeResult = new PushChallengeResult { Result = PushChallengeRes.DoNotAskAgain } };
            });

            // Only Authorized refreshes the cache. Pending, denied or fallback results leave it as
            // it is.
            if(syncRes.PushChallengeResult.Result == PushChallengeRes.Authorized)
            {
                try
                {
                    if (syncRes.MasterRecoveryKey?.Key == null)
                    {
                        warningsCollector.AddFail(WarningFails.GET_MRK_FROM_SERVER);
                    }
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_NEXT_HASHES, () =>
                    {
                        cache.UpdateUser(
                            userKey: Conversions.ToUserKey(user), 
                            nextHashes: syncRes.OfflineOtpHashes,
                            nextMrkData: syncRes.MasterRecoveryKey,
                            nextFidoForCache: syncRes.Fido != null ? new FidoCredentialList(syncRes.Fido.Credentials) : null,
                            impersonationParams: impersonationParams);
                    });
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_FIDO_CONFIG, () =>
                    {
                        cache.SetFidoConfig(FidoSettings.FromOfflineFido(syncRes.Fido));
                    });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Unable to save user OTP hashes to offline cache, ignoring.");
                }
            }

            return syncRes.PushChallengeResult;
        }

        /// <summary>
        /// Checks a FIDO assertion response. It follows the same two paths and cache refresh as
        /// Authenticate, but uses the assertion endpoints.
        /// </summary>
        public AuthResult MakeAssertion(UserAndRealm user, string clientResponse, string componentType, bool generateSelfEnrollmentKey)
        {
            CheckHasRealm(user);

            Logger.Debug("Making FIDO assertion for user {0}", user);

            var globalConfig = GetGlobalConfigIfSupported(componentType);
            if (!OtpsInOfflineCacheAllowed(componentType, globalConfig))
            {
                // The client response is written to the debug log here and in the cached branch
                // below.
                Logger.Debug("Making MakeAssertion for user user {0} (clientResponse: {1}) without cache building", user, clientResponse);
                var res = AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
                {
                    var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                    return Connector.Instance.ApiService_Authentication.MakeAssertion((UserRealm)user.Realm, user.UserName, clientResponse, names.UserName, names.MachineName, componentType, generateSelfEnrollmentKey);
                }, () => AuthResult.Failure);
                Logger.Debug("MakeAssertion result: {0}", res.Authenticated);
                return res;
            }

            //OTP hashes generated offline
            Logger.Debug("Making MakeAssertion for user user {0} (clientResponse: {1}) with cache building", user, clientResponse);
            var lastHashes = GetLastHashes(warningsCollector, Conversions.ToUserKey(user), impersonationParams);   //if user not cached yet, localOffLinePasswordCount so value will be null
            var mrkUsedOffline = GetMrkUsed(warningsCollector, Conversions.ToUserKey(user), impersonationParams);   //if user not cached yet, localOffLinePasswordCount so value will be null
            var offlineFido = GetFidoUsedOffline(warningsCollector, Conversions.ToUserKey(user), impersonationParams);

            var syncRes = AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
            {
                var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                // Arguments are positional, so their order must match the MakeAssertionAndSync
                // signature: last hashes, recovery-key usage, realm, user, response, salt, caller,
                // machine, component type, enrollment flag, offline FIDO.
                return Connector.Instance.ApiService_Authentication.MakeAssertionAndSync(
                    lastHashes,
                    mrkUsedOffline,
                    (UserRealm)user.Realm,
                    user.UserName,
                    clientResponse,
                    sid, //user's AD endpoint SID here;
                    names.UserName,
                    names.MachineName,
                    componentType,
                    generateSelfEnrollmentKey,
                    offlineFido);
            }, () =>
            {
                return new AuthenticateAndSyncResult() { AuthenticationResult = AuthResult.Failure };
            });

            // As in Authenticate, only a successful assertion stores the next offline hashes,
            // recovery key and FIDO data.
            if (syncRes.AuthenticationResult.Authenticated)
            {
                try
                {
                    if (syncRes.MasterRecoveryKey?.Key == null)
                    {
                        warningsCollector.AddFail(WarningFails.GET_MRK_FROM_SERVER);
                    }
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_NEXT_HASHES, () =>
                    {
                        cache.UpdateUser(
                            userKey: Conversions.ToUserKey(user),
                            nextHashes: syncRes.OfflineOtpHashes,
                            nextMrkData: syncRes.MasterRecoveryKey,
                            nextFidoForCache: syncRes.Fido != null ? new FidoCredentialList(syncRes.Fido.Credentials) : null,
                            impersonationParams: impersonationParams);
                    });
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_FIDO_CONFIG, () =>
                    {
                        cache.SetFidoConfig(FidoSettings.FromOfflineFido(syncRes.Fido));
                    });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Unable to save user OTP hashes to offline cache, ignoring.");
                }
            }

            return syncRes.AuthenticationResult;
        }

        /// <summary>
        /// Returns the server's FIDO credential-creation options as a string. It makes no cache
        /// reads or writes, and FIDO-specific errors are handled by WithFidoErrorHandling.
        /// </summary>
        public string MakeCredentialOptions(UserAndRealm user, string displayName, string componentType)
        {
            CheckHasRealm(user);

            Logger.Debug("Making FIDO credential options for user {0}", user);
            return AuthenticatorErrorHandling.WithFidoErrorHandling(() =>
            {
                var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                return Connector.Instance.ApiService_Authentication.MakeCredentialOptions((UserRealm)user.Realm, user.UserName, displayName, names.UserName, names.MachineName, componentType);
            });
        }

        /// <summary>
        /// Passes the self-enrollment key and user input to the server along with fixed literal
        /// arguments that the method does not take from its caller.
        /// </summary>
        public SelfEnrollment_Result SelfEnroll(UserAndRealm user, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string componentType)
        {
            CheckHasRealm(user);

            Logger.Debug("SelfEnroll for user {0}", user);
            return AuthenticatorErrorHandling.WithGenericErrorHandling(() =>
            {
                var names = ComponentRegistrationHelper.GetUserNameAndMachineName();
                return Connector.Instance.ApiService_Authentication.SelfEnroll((UserRealm)user.Realm, user.UserName, selfEnrollmentKey, userInput, "Midazo", null, 120, names.UserName, names.MachineName, componentType);
            });
        }

        /// <summary>
        /// Needs no user or realm, so it skips CheckHasRealm and uses the public API service
        /// instead of the authentication one.
        /// </summary>
        public PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName)
        {
            Logger.Debug("CheckPhoneNumber: {0}", phoneNumber);
            return AuthenticatorErrorHandling.WithGenericErrorHandling(() =>
            {
                return Connector.Instance.ApiService_Public.CheckPhoneNumber(phoneNumber, twoLetterIsoRegionName);
            });
        }

        /// <summary>
        /// Returns null instead of throwing for component types without global config support.
        /// Callers treat null as "no offline caching".
        /// </summary>
        private LocalLoginSettings GetGlobalConfigIfSupported(string componentType)
        {
            if (ComponentTypeUtils.SupportsGlobalConfig(componentType))
            {
                return GetGlobalConfig(componentType);
            }
            return null;
        }

        /// <summary>
        /// Order for windows_login: fetch from the server (throws on failure), apply the Safe Mode
        /// registry state, store the config in the cache, then let the cache drop OTP data.
        /// Registry errors are not caught here and reach the caller.
        /// </summary>
        private LocalLoginSettings GetGlobalConfig(string componentType)
        {
            LocalLoginSettings globalConfig = GetGlobalConfigInternal(componentType);

            if (componentType == "windows_login")
            {
                // Needs SafeModeEnabled to have a value. It runs before any cache write, so a
                // registry failure also skips the cache update.
                UpdateSafeModeSettings(globalConfig.SafeModeEnabled.Value);

                try
                {
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_GLOBAL_CONFIG, () =>
                    {
                        // Failure is logged and recorded as SET_GLOBAL_CONFIG, and the fetched
                        // config is still returned.
                        cache.SetGlobalConfig(globalConfig, Conversions.ToCredentialProviderType(componentType));
                    });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Unable to save global config to offline cache, ignoring.");
                }

                Logger.Debug("Global config loaded ({0})", componentType);

                try
                {
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.CLEAR_USER_DATA, () =>
                    {
                        // Runs after SetGlobalConfig above, so the cache has been given the newly
                        // fetched settings before it is asked to clear OTP data.
                        cache.ClearOtpsIfNotNeeded();
                    });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Unable to clear user data from offline cache, ignoring.");
                }
            }

            return globalConfig;
        }

        /// <summary>
        /// Only windows_login is supported; any other type throws. That exception is caught below
        /// like a server error, recorded as GET_GLOBAL_CONFIG_FROM_SERVER, and rethrown.
        /// </summary>
        private LocalLoginSettings GetGlobalConfigInternal(string componentType)
        {
            try
            {
                Logger.Debug("Attempting to load global config");
                LocalLoginSettings llSettings = null;
                if (componentType == "windows_login")
                {
                    llSettings = AuthenticatorErrorHandling.WithGenericErrorHandling<LocalLoginSettings>(() =>
                    {
                        // Single() throws unless the server returns exactly one entry for
                        // windows_login, and that error goes through the same catch.
                        ComponentTypeInfoWithSettings typeInfoWithSettings = Connector.Instance.ApiService_Authentication.GetComponentTypeSettings("windows_login").Single();
                        return typeInfoWithSettings.Settings.LocalLoginSettings;
                    });
                }
                else
                {
                    throw new Exception("Unsupported component type: " + componentType);
                }
                // Logs the whole settings object as JSON at debug level.
                Logger.Debug("Loaded global config: " + JsonConvert.SerializeObject(llSettings));
                return llSettings;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading global config");
                warningsCollector.AddFail(WarningFails.GET_GLOBAL_CONFIG_FROM_SERVER);
                throw;
            }
        }

        /// <summary>
        /// When Safe Mode is enabled, fallback credential providers are blocked and AlrilixCpProxy is
        /// registered as a service for both Minimal and Network safe boot. When disabled, those
        /// entries are removed.
        /// </summary>
        private void UpdateSafeModeSettings(bool safeModeEnabled)
        {
            Logger.Debug("Updating Safe Mode settings to {0}", safeModeEnabled ? "enabled" : "disabled");
            // Enabling writes all three entries each time. Disabling deletes each entry only if it
            // exists, so a repeated disabled call does not try to delete anything.
            if (safeModeEnabled)
            {
                RegistryHelper.SetRegValue(RegistryScope.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\Credential Providers", "ProhibitFallbacks", 1);

                RegistryHelper.SetRegKey(RegistryScope.LocalMachine, @"SYSTEM\CurrentControlSet\Control\SafeBoot\Minimal", "AlrilixCpProxy", "Service");

                RegistryHelper.SetRegKey(RegistryScope.LocalMachine, @"SYSTEM\CurrentControlSet\Control\SafeBoot\Network", "AlrilixCpProxy", "Service");
            }
            else
            {
                if (RegistryHelper.RegValueExists(RegistryScope.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\Credential Providers", "ProhibitFallbacks"))
                {
                    RegistryHelper.DeleteRegValue(RegistryScope.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\Credential Providers", "ProhibitFallbacks");
                }

                // Existence is checked on the full subkey path, while the delete call takes the
                // parent path and the subkey name separately.
                if (RegistryHelper.RegKeyExists(RegistryScope.LocalMachine, @"SYSTEM\CurrentControlSet\Control\SafeBoot\Minimal\AlrilixCpProxy"))
                {
                    RegistryHelper.DeleteRegKey(RegistryScope.LocalMachine, @"SYSTEM\CurrentControlSet\Control\SafeBoot\Minimal", "AlrilixCpProxy");
                }

                if (RegistryHelper.RegKeyExists(RegistryScope.LocalMachine, @"SYSTEM\CurrentControlSet\Control\SafeBoot\Network\AlrilixCpProxy"))
                {
                    RegistryHelper.DeleteRegKey(RegistryScope.LocalMachine, @"SYSTEM\CurrentControlSet\Control\SafeBoot\Network", "AlrilixCpProxy");
                }
            }
        }

        /// <summary>
        /// Registers the component to get its settings. For windows_login it also stores them in
        /// the offline cache, and a cache failure does not stop the return.
        /// </summary>
        private ComponentSettings GetMachineConfig(string componentType)
        {
            var machineConfig = GetMachineConfigInternal(componentType);

            if (componentType == "windows_login")
            {
                try
                {
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_MACHINE_CONFIG, () =>
                    {
                        cache.SetMachineConfig(machineConfig, Conversions.ToCredentialProviderType(componentType));
                    });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Unable to save machine config to offline cache, ignoring.");
                }

                Logger.Debug("Machine config loaded ({0})", componentType);
            }

            return machineConfig;
        }

        /// <summary>
        /// Registration passes the componentStartup flag from the constructor. Any failure is
        /// recorded as GET_MACHINE_CONFIG_FROM_SERVER and rethrown, so GetComponentSettings leaves
        /// its cached value null.
        /// </summary>
        private ComponentSettings GetMachineConfigInternal(string componentType)
        {
            try
            {
                return AuthenticatorErrorHandling.WithGenericErrorHandling(() =>
                {
                    ComponentRegistration registration = ComponentRegistrationHelper.RegisterComponent(
                        componentType, null, componentStartup, null);
                    return registration.Settings;
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading machine config");
                warningsCollector.AddFail(WarningFails.GET_MACHINE_CONFIG_FROM_SERVER);
                throw;
            }
        }

        /// <summary>
        /// Example: windows_login with a non-null config whose OfflineMode is Cache returns true.
        /// Any other component type, a null config or another mode returns false.
        /// </summary>
        private bool OtpsInOfflineCacheAllowed(string componentType, LocalLoginSettings globalConfig)
        {
            if (componentType != "windows_login") return false;
            if (globalConfig == null) return false;
            if (globalConfig.OfflineMode != OfflineOTPMode.Cache) return false;
            return true;
        }

        /// <summary>
        /// Returns the cached FIDO credentials with their offline counters, or null when nothing is
        /// cached or reading fails. A failure is logged and not thrown.
        /// </summary>
        private List<FidoCredential> GetFidoUsedOffline(WarningsCollector warningsCollector, UserKey user, ImpersonationParams impersonationParams)
        {
            List<FidoCredential> usedFido = null;
            try
            {
                OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_FIDO_USED_OFFLINE, () =>
                {
                    // The assignment inside the lambda stores the result in the local variable, so
                    // it is still available after the wrapper returns.
                    return usedFido = cache.GetUsedFido(user, impersonationParams)?.Credentials;
                });
                if (usedFido != null)
                {
                    // Total offline FIDO uses across credentials; for example, counters 2 and 3
                    // log 5.
                    var usageCount = usedFido.Sum(c => c.OfflineCounter);
                    Logger.Trace("User {0} has used FIDO in offline {1} times.", user, usageCount);
                }
                else
                {
                    Logger.Debug("No offline fido to send.");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to get offline fido usage from offline cache, ignoring.");
            }
            return usedFido;
        }

        /// <summary>
        /// Returns the soft and hard hashes last used offline, or null when the user has no cache
        /// entry or the read fails. Callers send null to the server in both cases.
        /// </summary>
        private LastUsedOfflineOtpHashesWithOffsets GetLastHashes(WarningsCollector warningsCollector, UserKey user, ImpersonationParams impersonationParams)
        {
            LastUsedOfflineOtpHashesWithOffsets lastHashes = null;
            try
            {
                OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_LAST_HASHES, () =>
                {
                    return lastHashes = cache.GetLastHashes(user, impersonationParams);
                });
                if (lastHashes != null)
                {
                    Logger.Trace("User's last hashes: soft: \"{0}\", hard: \"{1}\"", lastHashes.Soft, lastHashes.Hard);
                }
                else
                {
                    Logger.Debug("Not sending last hashes, user not cached yet");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to get last hashes from offline cache, ignoring.");
            }
            return lastHashes;
        }

        /// <summary>
        /// Three states: true or false from the cache, or null when there is no entry or the read
        /// failed. The server receives the null unchanged.
        /// </summary>
        private bool? GetMrkUsed(WarningsCollector warningsCollector, UserKey user, ImpersonationParams impersonationParams)
        {
            bool? mrkUsed = null;
            try
            {
                OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_MRK_USED_OFFLINE, () =>
                {
                    return mrkUsed = cache.GetMrkUsed(user, impersonationParams);
                });
                if (mrkUsed != null)
                {
                    Logger.Trace("User's mrk used: \"{0}\"", mrkUsed.Value);
                }
                else
                {
                    Logger.Debug("Not sending MRK used, user not cached yet");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to get MRK used from offline cache, ignoring.");
            }
            return mrkUsed;
        }


        /// <summary>
        /// Guard used before any server call that needs a realm. A null realm throws a plain
        /// Exception with the message "Unknown realm".
        /// </summary>
        private void CheckHasRealm(UserAndRealm user)
        {
            if (user.Realm == null)
            {
                Logger.Trace("Realm not filled in, cannot do any further operations");
                throw new Exception("Unknown realm");
            }
        }

    }
}
