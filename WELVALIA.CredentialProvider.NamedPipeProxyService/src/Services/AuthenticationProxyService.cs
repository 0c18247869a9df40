/*
 * Answers credential-provider requests by calling the remote connector services: whether 2FA is
 * enabled, whether non-2FA users are allowed, starting 2FA, checking an OTP and polling a push
 * challenge. Each public method turns every outcome, exceptions included, into a response object
 * that carries either a result or an ErrorEnum with a user-facing message. For the Local provider
 * type, every global or machine config fetch also writes settings into the offline OTP cache and
 * re-applies the Safe Mode registry entries. When the global config's OfflineMode is All,
 * authentication goes through the offline "AndSync" calls, whose returned OTP hashes and master
 * recovery key are stored per user. The constructor starts a thread that eager-loads configuration
 * for registered providers, waits first when the machine has just booted and retries once.
 * EndBackgroundStartupTasks stops that thread, and failed cache writes are logged and never fail a
 * request.
 */
using System;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Configuration;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Util;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Shared.Settings;
using WELVALIA.Services.Shared.Statistics;
using WELVALIA.Services.Shared.Statistics.Auth;
using WELVALIA.Utilities.Logging;
using WELVALIA.Utilities.NET4.Reg;
using NLog;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Services
{
    /// <summary>
    /// The startup thread and the request methods both call GetMachineConfig and GetGlobalConfig,
    /// so the config manager, the cache and the registry can be used from two threads at the same
    /// time.
    /// </summary>
    public class AuthenticationProxyService : IAuthenticationProxyService
    {
        /// <summary>
        /// Supplies the machine and global config for each provider type; either call can return
        /// null, which the callers treat as a load failure.
        /// </summary>
        private readonly IAllConfigManager _configManager;
        /// <summary>
        /// Offline OTP store; only the Local provider type writes to it (settings, 2FA types, next
        /// hashes and recovery key).
        /// </summary>
        private readonly OfflineOtpCache _cache;
        /// <summary>
        /// Kept so EndBackgroundStartupTasks can interrupt, join and, if needed, abort the same
        /// thread that the constructor started.
        /// </summary>
        private readonly System.Threading.Thread _backgroundStartupThread;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public AuthenticationProxyService(IAllConfigManager configManager, OfflineOtpCache cache)
        {
            Logger.Trace("Instantiating authentication proxy service");

            _configManager = configManager;
            _cache = cache;

            // A new Thread is a foreground thread by default, so the process does not exit while
            // it runs unless EndBackgroundStartupTasks ends it.
            _backgroundStartupThread = new System.Threading.Thread(RunBackgroundStartupTasks);
            _backgroundStartupThread.Start();
        }

        /// <summary>
        /// Runs at most two attempts: an optional one-minute wait near boot, one try, and after a
        /// failure a five-minute wait and a final try. An exception from the final try, or a
        /// ThreadInterruptedException from either Sleep, reaches the outer catch, is logged, and
        /// ends the thread.
        /// </summary>
        private void RunBackgroundStartupTasks()
        {
            try
            {
                var succeeded = false;

                // Example: 4 minutes after boot IsInSystemStartup is true, so the first attempt
                // runs at about 5 minutes of uptime.
                if (IsInSystemStartup())
                {
                    // Give the machine a chance to startup since we are at startup, 
                    // and we do not want to interfere with logon yet
                    Logger.Debug("Is in system startup. Delaying background startup tasks so that they do not disturb normal user logon");

                    System.Threading.Thread.Sleep(TimeSpan.FromMinutes(1));
                }

                try
                {
                    BackgroundStartupTasks_OneTry();
                    succeeded = true;
                }
                catch (Exception e)
                {
                    Logger.WarnException("Background startup tasks (first try) failed, will try again.", e);
                }

                // The second attempt sits outside the inner try, so its failure goes only to the
                // outer catch and no third attempt is made.
                if (!succeeded)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromMinutes(5)); // Wait a little before trying again
                    BackgroundStartupTasks_OneTry();
                }
            }
            catch (Exception e)
            {
                Logger.WarnException("Background startup tasks failed.", e);
            }
        }

        private bool IsInSystemStartup()
        {
            // Environment.TickCount counts milliseconds since the system started; for example,
            // 300000 ms gives 5 minutes, which is under the 10-minute threshold.
            var uptime = TimeSpan.FromMilliseconds(Environment.TickCount);
            return uptime < TimeSpan.FromMinutes(10);
        }

        /// <summary>
        /// RDP is loaded before Local. CreateSettingsIfNeeded rethrows, so an RDP failure skips
        /// Local on that attempt and the whole attempt counts as failed.
        /// </summary>
        private void BackgroundStartupTasks_OneTry()
        {
            Logger.Trace("Running background startup tasks.");

            // Eager-load the config
            CreateSettingsIfNeeded(CredentialProviderType.RDP);
            CreateSettingsIfNeeded(CredentialProviderType.Local);

            Logger.Trace("Background startup tasks succeeded.");
        }

        /// <summary>
        /// Interrupt only breaks the thread out of a Sleep or wait; if it is still working after 30
        /// seconds, Abort is used as the last resort.
        /// </summary>
        public void EndBackgroundStartupTasks()
        {
            Logger.Trace("Ending background startup tasks.");

            // Interrupt background thread
            _backgroundStartupThread.Interrupt();
            // Join returns false when the thread is still alive once the timeout has passed.
            if (!_backgroundStartupThread.Join(TimeSpan.FromSeconds(30)))
            {
                // The thread did not respond to an interrupt for 30 seconds, so abort it
                _backgroundStartupThread.Abort();
            }

            Logger.Trace("Background startup tasks ended.");
        }

        /// <summary>
        /// Does nothing for an unregistered provider. For a registered one, a null config counts as
        /// a failure and is thrown, then logged and rethrown, so the retry logic in
        /// RunBackgroundStartupTasks sees it. No WarningsCollector exists here, so null is passed.
        /// </summary>
        private void CreateSettingsIfNeeded(CredentialProviderType cpType)
        {
            try
            {
                if (CPRegistryUtil.CredentialProviderRegistered(cpType))
                {
                    Logger.Trace("{0} Credential Provider is registered", cpType.ToString());

                    // The global config is only fetched for Local, the only type
                    // SupportsGlobalConfig accepts; fetching it also refreshes the cache and Safe
                    // Mode registry entries as a side effect.
                    if (SupportsGlobalConfig(cpType) && GetGlobalConfig(cpType, null) == null)
                    {
                        throw new Exception("Unable to get or create global config");
                    }
                    if (GetMachineConfig(cpType, null) == null)
                        throw new Exception("Unable to get or create machine config");
                }
                else
                {
                    Logger.Trace("{0} Credential Provider is not registered", cpType.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.WarnException(String.Format("Error while attempting to eager-load configuration ({0})", cpType.ToString()), e);
                throw;
            }
        }

        /// <summary>
        /// Returns whatever the config manager gives back. A non-null Local config is also written
        /// into the offline cache as machine settings, and a cache failure there is logged while
        /// the config is still returned.
        /// </summary>
        private MachineConfig GetMachineConfig(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            var machineConfig = _configManager.GetMachineConfig(cpType, warningsCollector);
            if (machineConfig == null)
            {
                Logger.Warn("No machine could be loaded ({0})", cpType.ToString());
            } else if (cpType == CredentialProviderType.Local)
            {
                try
                {
                    // SET_MACHINE_CONFIG identifies this cache step to the warnings collector; any
                    // exception that escapes is caught below and ignored.
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector,
                        WarningFails.SET_MACHINE_CONFIG, () => _cache.SetMachineConfig(machineConfig.ToMachineSettings(), cpType));
                }
                catch (Exception e)
                {
                    Logger.ErrorException("Unable to save machine config to offline cache, ignoring.", e);
                }
                Logger.Debug("Machine config loaded ({0})", cpType.ToString());
            }
            return machineConfig;
        }

        /// <summary>
        /// For a loaded Local config it runs three steps in order: apply the Safe Mode registry
        /// settings, store the global settings in the cache, then let the cache clear OTPs. The
        /// clearing step runs after the new global settings have been stored.
        /// </summary>
        private GlobalConfig GetGlobalConfig(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            var globalConfig = _configManager.GetGlobalConfig(cpType, warningsCollector);
            if (globalConfig == null)
            {
                Logger.Warn("No global config could be loaded ({0})", cpType.ToString());
            } else if (cpType == CredentialProviderType.Local)
            {
                // This call is not wrapped in a try, so a registry error propagates to the caller:
                // public methods then return Fatal, and the startup task counts the attempt as
                // failed.
                UpdateSafeModeSettings(globalConfig.SafeModeEnabled);
                try
                {
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector,
                        WarningFails.SET_GLOBAL_CONFIG, () => _cache.SetGlobalConfig(globalConfig.ToGlobalSettings(), cpType));
                }
                catch (Exception e)
                {
                    Logger.ErrorException("Unable to save global config to offline cache, ignoring.", e);
                }
                Logger.Debug("Global config loaded ({0})", cpType.ToString());
                try
                {
                    OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector,
                        WarningFails.CLEAR_USER_DATA, () => _cache.ClearOtpsIfNotNeeded());
                }
                catch (Exception e)
                {
                    Logger.ErrorException("Unable to clear user data from offline cache, ignoring.", e);
                }
            }
            return globalConfig;
        }

        /// <summary>
        /// Returns null for RDP. Callers therefore cannot tell "not supported" apart from "failed
        /// to load", which matters for the UnlockWorkstation and UAC checks in Start2Fa.
        /// </summary>
        private GlobalConfig GetGlobalConfigIfSupported(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            return SupportsGlobalConfig(cpType) ? GetGlobalConfig(cpType, warningsCollector) : null;
        }

        /// <summary>
        /// Only the Local provider type has a global config; every other type returns false.
        /// </summary>
        private bool SupportsGlobalConfig(CredentialProviderType cpType)
        {
            return cpType == CredentialProviderType.Local;
        }

        /// <summary>
        /// Runs on every Local global config fetch, so each request re-applies these values. When
        /// disabled, each value and key is deleted only if it exists, so repeated calls with the
        /// same flag leave the registry unchanged after the first.
        /// </summary>
        private void UpdateSafeModeSettings(bool safeModeEnabled)
        {
            Logger.Debug("Updating Safe Mode settings to {0}", safeModeEnabled ? "enabled" : "disabled");
            if (safeModeEnabled)
            {
                // Sets ProhibitFallbacks to 1 under the Credential Providers key when Safe Mode is
                // enabled.
                RegistryHelper.SetRegValue(RegistryScope.HKLM, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Authentication\\Credential Providers",
                    "ProhibitFallbacks", 1);
                // Registering AlrilixCpProxy under both SafeBoot Minimal and Network with the value
                // "Service" lets this service start in either safe-boot mode.
                RegistryHelper.SetRegKey(RegistryScope.HKLM, "SYSTEM\\CurrentControlSet\\Control\\SafeBoot\\Minimal", "AlrilixCpProxy",
                    "Service");
                RegistryHelper.SetRegKey(RegistryScope.HKLM, "SYSTEM\\CurrentControlSet\\Control\\SafeBoot\\Network", "AlrilixCpProxy",
                    "Service");
            }
            else
            {
                // Reverses each enabled-branch write: the ProhibitFallbacks value and the two
                // SafeBoot subkeys.
                if (RegistryHelper.RegValueExists(RegistryScope.HKLM, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Authentication\\Credential Providers", "ProhibitFallbacks"))
                    RegistryHelper.DeleteRegValue(RegistryScope.HKLM, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Authentication\\Credential Providers", "ProhibitFallbacks");

                // The existence check takes the full subkey path, while the delete takes the
                // parent path and the subkey name separately.
                if (RegistryHelper.RegKeyExists(RegistryScope.HKLM, "SYSTEM\\CurrentControlSet\\Control\\SafeBoot\\Minimal\\AlrilixCpProxy"))
                    RegistryHelper.DeleteRegKey(RegistryScope.HKLM, "SYSTEM\\CurrentControlSet\\Control\\SafeBoot\\Minimal", "AlrilixCpProxy");

                if (RegistryHelper.RegKeyExists(RegistryScope.HKLM, "SYSTEM\\CurrentControlSet\\Control\\SafeBoot\\Network\\AlrilixCpProxy"))
                    RegistryHelper.DeleteRegKey(RegistryScope.HKLM, "SYSTEM\\CurrentControlSet\\Control\\SafeBoot\\Network", "AlrilixCpProxy");
            }
        }

        /// <summary>
        /// The global config result is discarded; it is fetched only for its cache and registry
        /// side effects. Only the machine config decides the answer, and null becomes Fatal.
        /// </summary>
        public EnabledResponse Enabled(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            Logger.Debug("Determining if authentication proxy service is enabled (type: {0})", cpType.ToString());

            try
            {
                GetGlobalConfigIfSupported(cpType, warningsCollector);
                var machineConfig = GetMachineConfig(cpType, warningsCollector);

                if (machineConfig == null)
                {
                    return new EnabledResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }

                Logger.Debug("Authentication proxy service enabled: {0}", machineConfig.Enabled);
                return new EnabledResponse(machineConfig.Enabled);
            }
            catch (WelvaliaException e)
            {
                Logger.ErrorException("Error while attempting to determine if authentication proxy service is enabled", e);
                return new EnabledResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
            catch (Exception e)
            {
                Logger.ErrorException("Unknown error while attempting to determine if authentication proxy service is enabled", e);
                return new EnabledResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
        }

        /// <summary>
        /// First decides from the usage scenario whether 2FA applies, then starts it by one of
        /// three paths, and finally maps the connector's known exceptions to specific error codes.
        /// </summary>
        public Start2FaWithPushResponse Start2Fa(string username, string ip, CredentialProviderType cpType, CredentialProviderUsageScenario cpUsageScenario,
            ImpersonationParams impersonationParams, WarningsCollector warningsCollector, bool noSend)
        {
            Logger.Debug("Starting 2FA for user '{0}({1})'", username ?? "NULL", ip ?? "NULL");
            Logger.Debug("Authenticate type: {0}, scenario: {1}, no send: {2}", cpType, cpUsageScenario, noSend);

            try
            {
                var globalConfig = GetGlobalConfigIfSupported(cpType, warningsCollector);
                // For RDP the global config is always null, so UnlockWorkstation and UAC both
                // return Fatal for RDP; only Standard gets through for that type.
                switch (cpUsageScenario)
                {
                    case CredentialProviderUsageScenario.UnlockWorkstation:
                        if (globalConfig == null)
                            return new Start2FaWithPushResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                        // ScreenLockEnabled true breaks out to start 2FA; false returns
                        // TwoFactorAuthenticationTypes.None, which lets the unlock proceed without
                        // a second factor.
                        if (globalConfig.ScreenLockEnabled)
                            break;
                        Logger.Debug("2FA disabled for workstation unlock, allowing access");
                        return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.None);
                    case CredentialProviderUsageScenario.UAC:
                        if (globalConfig == null)
                            return new Start2FaWithPushResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                        if (globalConfig.UACEnabled)
                            break;
                        Logger.Debug("2FA disabled for UAC, allowing access");
                        return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.None);
                    case CredentialProviderUsageScenario.Standard:
                        break;
                    default:
                        Logger.Error("Unknown usage scenario: {0}", cpUsageScenario.ToString());
                        return new Start2FaWithPushResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }

                Start2FaResult tfaResult;
                // noSend wins for any provider type: it asks only for the 2FA type, and the
                // offline cache is not updated. Otherwise non-Local uses the push call of the user
                // authentication service, and Local uses the offline service and caches the
                // returned types.
                if (noSend)
                {
                    var tfatype = Connector.Instance.UserAuthenticationService.StartTwoFactorAuthenticationNoSend(username, ip, WhitelistComponent.CP);
                    tfaResult = new Start2FaResult(tfatype);
                } 
                else if (cpType != CredentialProviderType.Local)
                {
                    Logger.Debug("Starting 2FA for user {0}", username);
                    tfaResult = Connector.Instance.UserAuthenticationService.StartTwoFactorAuthenticationWithPush(username, ip, WhitelistComponent.CP, PushComponent.CP);
                } else
                {
                    Logger.Debug("Starting 2FA for user {0} with 2fa types caching", username);
                    // The Local path passes WhitelistComponent.Local and PushComponent.PcWcp,
                    // while the RDP path above passes the CP components.
                    tfaResult = Connector.Instance.OfflineAuthenticationService.StartTwoFactorAuthenticationWithPush(username, ip, WhitelistComponent.Local, PushComponent.PcWcp);
                    try
                    {
                        // The user's 2FA types are stored under the impersonation parameters; a
                        // failure is only logged, so 2FA still starts.
                        OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.SET_AUTHENTICATION_TYPES,
                            () => _cache.UpdateUser(username, tfaResult.TwoFaTypes, impersonationParams));
                    }
                    catch (Exception e)
                    {
                        Logger.ErrorException("Unable to save user authentication types to offline cache, ignoring.", e);
                    }
                }

                Logger.Info("Expected 2FA type for user '{0}({1})': {2}({3})", username ?? "NULL", ip ?? "NULL", tfaResult.TwoFaTypes, tfaResult.PushChallengeId ?? "NULL");
                // OfflineCacheKey goes back to the caller, which passes it in again as
                // offlineCacheKey to CheckPushChallenge on the cache-building path.
                return new Start2FaWithPushResponse(tfaResult.TwoFaTypes, tfaResult.PushChallengeId, tfaResult.PushIdenticon, tfaResult.OfflineCacheKey);
            }
            catch (WelvaliaInsufficientSmsCredits e)
            {
                // The specific connector exceptions come before the WelvaliaException and
                // Exception catches so that each maps to its own ErrorEnum and message.
                Logger.ErrorException("Caught exception while sending SMS OTP", e);
                return new Start2FaWithPushResponse(ErrorEnum.InsufficientSmsCredits, MessageConstants.ErrorMessageInsufficientSmsCredits);
            }
            catch (WelvaliaMissingOrInvalidPhoneNumber e)
            {
                Logger.ErrorException("Could not send SMS OTP - no phone number", e);
                return new Start2FaWithPushResponse(ErrorEnum.InvalidPhoneNumber, "Invalid or missing phone number. Please contact your system administrator.");
            }
            catch (WelvaliaAccountLockedorDisabled e)
            {
                Logger.ErrorException("User account locked; returning that 2FA is enabled to prevent information leakage", e);
                // The caller gets a normal 2FA-type response (InvalidUser) instead of an error
                // code.
                return new Start2FaWithPushResponse(TwoFactorAuthenticationTypes.InvalidUser);
            }
            catch (WelvaliaUserNotFoundException e)
            {
                Logger.ErrorException(
                    String.Format("PLEASE LOG SUPPORT REQUEST: Unable to locate AD user using ID '{0}': ", username ?? "NULL"), e);
                return new Start2FaWithPushResponse(ErrorEnum.UserNotFound, "An error has occurred loading your user account. Please contact your system administrator.");
            }
            catch (WelvaliaException e)
            {
                Logger.ErrorException("Error while attempting to start 2FA", e);
                return new Start2FaWithPushResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
            catch (Exception e)
            {
                Logger.ErrorException("Unknown error while attempting to start 2FA", e);
                return new Start2FaWithPushResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
        }

        /// <summary>
        /// Returns null when the user has no cached hashes yet or when the cache read fails. Either
        /// way the null is passed on to the server's sync call instead of stopping authentication.
        /// </summary>
        private LastUsedOfflineOtpHashes GetLastHashes(WarningsCollector warningsCollector, string username, ImpersonationParams impersonationParams)
        {
            LastUsedOfflineOtpHashes lastHashes = null;
            try
            {
                // lastHashes is assigned inside the lambda, so it stays null if the wrapper does
                // not run it or it throws.
                OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, WarningFails.GET_LAST_HASHES, () => 
                    lastHashes = _cache.GetLastHashes(username, impersonationParams));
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
                Logger.ErrorException("Unable to get last hashes from offline cache, ignoring.", e);
            }
            return lastHashes;
        }

        /// <summary>
        /// Maps the provider type to a statistics event type; for any other type only a warning is
        /// logged and nothing is sent.
        /// </summary>
        private static void SendUserAuthenticationStatsEvent(string username, bool authenticated, CredentialProviderType cpType)
        {
            switch (cpType)
            {
                case CredentialProviderType.RDP:
                    Connector.Instance.StatisticsService.SendEvent(new UserAuthenticationEvent(UserAuthEventType.RdpCredentialProvider, username, authenticated));
                    break;
                case CredentialProviderType.Local:
                    Connector.Instance.StatisticsService.SendEvent(new UserAuthenticationEvent(UserAuthEventType.LocalCredentialProvider, username, authenticated));
                    break;
                default:
                    Logger.Warn("SendUserAuthenticationStatsEvent - Unknown credential provider type '{0}'", cpType);
                    break;
            }
        }

        /// <summary>
        /// Waiting sends nothing, so a challenge polled many times is reported once, when it leaves
        /// Waiting; any final status other than Approved is reported as a failed authentication.
        /// </summary>
        private static void SendUserAuthenticationStatsEvent_Push(string username, CredentialProviderType cpType, PushChallengeRes result)
        {
            if (result != PushChallengeRes.Waiting)
            {
                SendUserAuthenticationStatsEvent(username, result == PushChallengeRes.Approved, cpType);
            }
        }

        /// <summary>
        /// Two paths: a plain online check when offline OTP caching is not allowed, or
        /// AuthenticateAndSync when it is. The sync path sends the last used hashes and, on
        /// success, stores the returned next hashes and master recovery key.
        /// </summary>
        public AuthenticateResponse Authenticate(string username, string otp, string sid, CredentialProviderType cpType, ImpersonationParams impersonationParams, WarningsCollector warningsCollector)
        {
            Logger.Debug("Authenticating user '{0}, {1}'", username ?? "NULL", sid ?? "NULL");
            Logger.Debug("Authenticate type: {0}", cpType);

            try
            {
                var authenticateResult = false;
                var globalConfig = GetGlobalConfigIfSupported(cpType, warningsCollector);
                // Example: a Local provider whose global config has OfflineMode All takes the sync
                // path; RDP, a null config or any other mode takes the online path.
                if (!OtpsInOfflineCacheAllowed(cpType, globalConfig))
                {
                    Logger.Debug("Authenticating user {0} without cache building", username);
                    var userMachineName = ComponentRegistrationHelper.GetUserNameAndMachineName();
                    // The third argument is passed as null, and the local user and machine names
                    // come from ComponentRegistrationHelper instead of the caller.
                    authenticateResult = Connector.Instance.UserAuthenticationService.Authenticate(
                        username, otp, null, userMachineName.UserName, userMachineName.MachineName, CredentialProviderTypeToMrkComponent(cpType)).Authenticated;
                    SendUserAuthenticationStatsEvent(username, authenticateResult, cpType);
                } 
                else
                {
                    Logger.Debug("Authenticating user {0} with cache building", username);
                    var lastHashes = GetLastHashes(warningsCollector, username, impersonationParams);
                    Logger.Trace("Calling AuthenticateAndSync interface with params: user={0}, sid={1}", username, sid);
                    var userMachineName = ComponentRegistrationHelper.GetUserNameAndMachineName();
                    var res = Connector.Instance.OfflineAuthenticationService.AuthenticateAndSync(
                        lastHashes, username, null, otp, sid, userMachineName.UserName, userMachineName.MachineName, CredentialProviderTypeToMrkComponent(cpType));
                    // A null result leaves authenticateResult false, so the response is a plain
                    // failure rather than Fatal, and no statistics event is sent.
                    if (res != null)
                    {
                        SendUserAuthenticationStatsEvent(username, res.AuthenticationResult.Authenticated, cpType);
                        // Hashes are stored only after a successful authentication.
                        if (res.AuthenticationResult.Authenticated)
                        {
                            authenticateResult = true;
                            try
                            {
                                // A missing recovery key is recorded as GET_MRK_FROM_SERVER, but
                                // the OTP hashes are still saved.
                                if (warningsCollector != null)
                                {
                                    if (res.MasterRecoveryKey == null || res.MasterRecoveryKey.Key == null)
                                    {
                                        warningsCollector.AddFail(WarningFails.GET_MRK_FROM_SERVER);
                                    }
                                }
                                // SET_NEXT_HASHES identifies this cache write; if it fails,
                                // authentication still succeeds.
                                OfflineCacheErrorHandling.WithWarningsCollecting(
                                    warningsCollector,
                                    WarningFails.SET_NEXT_HASHES,
                                    () => _cache.UpdateUser(username, res.OfflineOtpHashes, res.MasterRecoveryKey, impersonationParams));
                            }
                            catch (Exception e)
                            {
                                Logger.ErrorException("Unable to save user OTP hashes to offline cache, ignoring.", e);
                            }
                        }
                    } else
                    {
                        Logger.Debug("AuthenticateAndSync returned a NULL result");
                    }
                }

                Logger.Info("Authentication result for user '{0}': {1}", username ?? "NULL", authenticateResult ? "success" : "failure");
                return new AuthenticateResponse(authenticateResult);
            }
            catch (WelvaliaAccountLockedorDisabled e)
            {
                Logger.ErrorException("User account locked; returning false for authentication attempt", e);
                // A locked or disabled account gets the same plain false as a wrong OTP, not an
                // error code.
                return new AuthenticateResponse(false);
            }
            catch (WelvaliaLicenseDisabledException e)
            {
                Logger.ErrorException("License is not enabled", e);
                // A disabled license is the only case mapped to InvalidLicense; other connector
                // errors become Fatal.
                return new AuthenticateResponse(ErrorEnum.InvalidLicense, MessageConstants.ErrorMessageInvalidLicense);
            }
            catch (WelvaliaException e)
            {
                Logger.ErrorException("Error while attempting to authenticate user", e);
                return new AuthenticateResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
            catch (Exception e)
            {
                Logger.ErrorException("Unknown error while attempting to authenticate user", e);
                return new AuthenticateResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
        }

        /// <summary>
        /// Same pattern as Enabled: the global config is fetched for its side effects, and the
        /// machine config's AllowNon2FaUsers flag is the answer.
        /// </summary>
        public AllowNon2FaUsersResponse AllowNon2FaUsers(CredentialProviderType cpType, WarningsCollector warningsCollector)
        {
            Logger.Debug("Determining if non-2FA users are allowed");

            try
            {
                GetGlobalConfigIfSupported(cpType, warningsCollector);
                var machineConfig = GetMachineConfig(cpType, warningsCollector);

                if (machineConfig == null)
                {
                    return new AllowNon2FaUsersResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }

                Logger.Debug("Non-2FA users allowed: {0}", machineConfig.AllowNon2FaUsers);
                return new AllowNon2FaUsersResponse(machineConfig.AllowNon2FaUsers);
            }
            catch (WelvaliaException e)
            {
                Logger.ErrorException("Error while attempting to determine if non-2FA users are allowed", e);
                return new AllowNon2FaUsersResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
            catch (Exception e)
            {
                Logger.ErrorException("Unknown error while attempting to determine if non-2FA users are allowed", e);
                return new AllowNon2FaUsersResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
        }

        /// <summary>
        /// All three conditions must hold: Local provider, global config loaded, and OfflineMode
        /// equal to All. Anything else sends Authenticate and CheckPushChallenge down the online
        /// path.
        /// </summary>
        private bool OtpsInOfflineCacheAllowed(CredentialProviderType cpType, GlobalConfig globalConfig)
        {
            if (cpType != CredentialProviderType.Local)
                return false;

            if (globalConfig == null)
                return false;

            if (globalConfig.OfflineMode != OfflineOTPMode.All)
                return false;

            return true;
        }


        /// <summary>
        /// Mirrors Authenticate for push challenges. The online path has its own catches, while the
        /// cache-building path relies on the outer ones, which give the same Fatal response.
        /// </summary>
        public PushChallengeResponse CheckPushChallenge(string username, string challengeId, string offlineCacheKey, string sid, CredentialProviderType cpType, WarningsCollector warningsCollector, ImpersonationParams impersonationParams)
        {
            try
            {
            var globalConfig = GetGlobalConfigIfSupported(cpType, warningsCollector);
            if (!OtpsInOfflineCacheAllowed(cpType, globalConfig))
            {
                Logger.Debug("Determining if push notification authenticated the user {0} (challenge ID: {1}) without cache building", username, challengeId);
                try
                {
                    // No sync happens here, so an approved challenge on this path stores nothing
                    // in the offline cache.
                    var pushChallengeResult = Connector.Instance.UserAuthenticationService.CheckPushChallenge(username, challengeId);
                    Logger.Debug("Push notification check result: {0}", pushChallengeResult);
                    SendUserAuthenticationStatsEvent_Push(username, cpType, pushChallengeResult);
                    return new PushChallengeResponse(pushChallengeResult);
                }
                catch (WelvaliaException e)
                {
                    Logger.ErrorException("Error while while checking push notification result", e);
                    return new PushChallengeResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }
                catch (Exception e)
                {
                    Logger.ErrorException("Unknown error while checking push notification result ", e);
                    return new PushChallengeResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }
            } else
            {
                Logger.Debug("Determining if push notification authenticated the user {0} (challenge ID: {1}) with cache building", username, challengeId);
                var lastHashes = GetLastHashes(warningsCollector, username, impersonationParams);
                var userMachineName = ComponentRegistrationHelper.GetUserNameAndMachineName();
                // Passes the offlineCacheKey obtained from Start2Fa together with the last hashes;
                // the fifth argument is null.
                var res = Connector.Instance.OfflineAuthenticationService.CheckPushChallengeAndSync(
                    lastHashes, username, challengeId, offlineCacheKey, null, sid, userMachineName.UserName, userMachineName.MachineName, CredentialProviderTypeToMrkComponent(cpType));
                if (res != null)
                {
                    SendUserAuthenticationStatsEvent_Push(username, cpType, res.PushChallengeResult);
                    // Only Approved stores hashes; Waiting and other results just return the
                    // status so the caller can poll again.
                    if (res.PushChallengeResult == PushChallengeRes.Approved)
                    {
                        try
                        {
                            if (warningsCollector != null)
                            {
                                if (res.MasterRecoveryKey == null || res.MasterRecoveryKey.Key == null)
                                {
                                    warningsCollector.AddFail(WarningFails.GET_MRK_FROM_SERVER);
                                }
                            }
                            OfflineCacheErrorHandling.WithWarningsCollecting(warningsCollector, 
                                WarningFails.SET_NEXT_HASHES,
                                () => _cache.UpdateUser(username, res.OfflineOtpHashes, res.MasterRecoveryKey, impersonationParams));
                        }
                        catch (Exception e)
                        {
                            Logger.ErrorException("Unable to save user OTP hashes to offline cache, ignoring.", e);
                        }
                    }
                }
                else
                {
                    Logger.Debug("CheckPushChallengeAndSync returned a NULL result");
                    // Unlike Authenticate, which turns a null sync result into a plain failure, a
                    // null result here becomes Fatal.
                    return new PushChallengeResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
                }
                return new PushChallengeResponse(res.PushChallengeResult);
            }
            }
            catch (WelvaliaException e)
            {
                Logger.ErrorException("Error while while checking push notification result", e);
                return new PushChallengeResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
            catch (Exception e)
            {
                Logger.ErrorException("Unknown error while checking push notification result ", e);
                return new PushChallengeResponse(ErrorEnum.Fatal, "An internal server error has occurred. Please contact your system administrator.");
            }
        }

        /// <summary>
        /// Local maps to PcWcp and RDP to AcRdpcp. Any other type throws a plain Exception, which
        /// the public callers catch and return as Fatal.
        /// </summary>
        private static MrkComponent CredentialProviderTypeToMrkComponent(CredentialProviderType cpType)
        {
            if (cpType == CredentialProviderType.Local)
                return MrkComponent.PcWcp;
            else if (cpType == CredentialProviderType.RDP)
                return MrkComponent.AcRdpcp;
            else
                throw new Exception(String.Format("Unhandled CP type: {0}", cpType));
        }
    }
}
