/*
 * Exposes the authentication and component-registration API: each public method checks its
 * arguments with ApiParamsValidator and then hands the call to one injected service. The user
 * authentication service handles the online two-factor, push, FIDO and self-enrollment calls. The
 * offline authentication service handles the "AndSync" variants that also exchange offline OTP
 * hashes and FIDO credentials. A few methods reshape results. StartTwoFactorAuthentication fills
 * in realm defaults and strips FIDO for older Windows Login components, and
 * CheckPushChallengeAndSync flattens a richer result into an older response shape. The only state
 * is the set of dependencies assigned once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Reporting;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Core.Services;
using WELVALIA.Core.Services.Security;

namespace WELVALIA.Core.Api
{
    [WelvaliaExceptionErrorHandlingBehavior]
    public class ApiService_Authentication : RetryableService, IApiService_Authentication
    {
        /// <summary>
        /// Shared by all instances; in this class it is written to only when FIDO is filtered for
        /// old Windows Login components.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly IComponentSettingsService componentSettingsService;
        private readonly IStorageProvider storageProvider;
        /// <summary>
        /// Used here only by AuthenticateRadius; the other authentication calls go through the two
        /// services below.
        /// </summary>
        private readonly IAuthenticationService authenticationService;
        private readonly IStatisticsService statisticsService;
        /// <summary>
        /// Target of the online flows: starting two-factor, OTP checks, push polling, FIDO
        /// assertion and credential options, and self-enrollment.
        /// </summary>
        private readonly IUserAuthenticationService userAuthenticationService;
        /// <summary>
        /// Target of the calls that authenticate and also sync offline data (used OTP hashes,
        /// master recovery key use, offline FIDO credentials).
        /// </summary>
        private readonly IOfflineAuthenticationService offlineUserAuthenticationService;

        private readonly IReportEvents reportEvents;
        /// <summary>
        /// Only assigns the injected services; no null checks are made, so a missing dependency
        /// surfaces only when a method first uses it.
        /// </summary>
        public ApiService_Authentication(
            IComponentSettingsService componentSettingsService,
            IStorageProvider storageProvider,
            IAuthenticationService authenticationService,
            IStatisticsService statisticsService,
            IUserAuthenticationService userAuthenticationService,
            IOfflineAuthenticationService offlineUserAuthenticationService,
            IReportEvents reportEvents)
        {
            this.componentSettingsService = componentSettingsService;
            this.storageProvider = storageProvider;
            this.authenticationService = authenticationService;
            this.statisticsService = statisticsService;
            this.userAuthenticationService = userAuthenticationService;
            this.offlineUserAuthenticationService = offlineUserAuthenticationService;
            this.reportEvents = reportEvents;
        }

        /// <summary>
        /// A null componentType returns every known component type, and a non-null one keeps only
        /// entries whose Key equals it exactly. An unmatched key therefore gives an empty list
        /// rather than an error.
        /// </summary>
        public List<ComponentTypeInfoWithSettings> GetComponentTypeSettings(string componentType)
        {
            ApiParamsValidator.CheckAuthComponentType(componentType, "componentType");
            List<ComponentTypeInfoWithSettings> types = new List<ComponentTypeInfoWithSettings>();
            List<ComponentTypeInfo> toGet = ComponentTypesRepository.Get();
            if (componentType != null)
            {
                toGet = toGet.Where(t => t.Key == componentType).ToList();
            }
            foreach (var cTI in toGet)
            {
                var c = new ComponentTypeInfoWithSettings();
                c.Info = cTI;
                // A fresh settings accessor is built on each iteration from storageProvider.Get(),
                // so three component types mean three separate settings lookups.
                c.Settings = new ComponentTypeSettingsAccess(storageProvider.Get().settingsProvider).GetComponentTypeSettings(cTI.Key);
                types.Add(c);
            }
            return types;
        }

        /// <summary>
        /// Only componentType and machineName are required. componentState is optional, but when
        /// given it must carry a non-empty Version; every other argument is forwarded unchanged to
        /// RegisterComponentNew.
        /// </summary>
        public ComponentRegistration RegisterComponent(
            string componentType,
            string callerName,
            string machineName,
            Dictionary<string, string> additionalParams,
            ComponentState componentState,
            bool componentStartup,
            long? getSettingsOnlyAfterVersion)
        {
            ApiParamsValidator.CheckComponentType(componentType, "componentType");
            ApiParamsValidator.CheckNotNullAndNotEmpty(machineName, "machineName");
            if (componentState != null)
            {
                ApiParamsValidator.CheckNotNullAndNotEmpty(componentState.Version, "componentState", "Version");
            }
            return this.componentSettingsService.RegisterComponentNew(
                componentType,
                callerName,
                machineName,
                additionalParams,
                componentState,
                componentStartup,
                getSettingsOnlyAfterVersion);
        }

        /// <summary>
        /// Only componentType is validated; callerName and machineName reach UnregisterComponentNew
        /// exactly as received.
        /// </summary>
        public void UnregisterComponent(
            string componentType,
            string callerName,
            string machineName)
        {
            ApiParamsValidator.CheckComponentType(componentType, "componentType");
            this.componentSettingsService.UnregisterComponentNew(
                componentType,
                callerName,
                machineName);
        }

        public void DeleteThisComponentApiCredentials()
        {
            // The identity comes from the WCF security context rather than from a parameter, so
            // callers can remove only their own credentials.
            var loggedInUser = WcfSecurityChecks.GetLoggedInUser();
            // Any other login type, such as an ordinary user, is rejected before anything is
            // changed.
            if (loggedInUser.Type != LoggedInUserType.COMPONENT_CREDENTIALS)
            {
                throw new Exception("Unable to get API username - logged in as another type of user");
            }
            var accessSettings = new ApiSettingsAccess(storageProvider.Get().settingsProvider);
            // Credentials are removed before the unregistration below, so if unregistering throws,
            // the credentials are already gone.
            accessSettings.RemoveComponentCredentials(loggedInUser.Name);
            // Components registered under these credentials are keyed by "API?" plus the login
            // name. For a login named "abc", every component with key "API?abc" is unregistered.
            componentSettingsService.UnregisterAllComponentsByKey("API?" + loggedInUser.Name);
        }

        public AuthResult AuthenticateRadius(RadiusAuthParameters ap)
        {
            // The parameter object is validated as a whole and then passed on untouched.
            ApiParamsValidator.CheckRadiusAuthParams(ap, "ap");
            return authenticationService.AuthenticateRadius(ap);
        }

        public StartTwoFactorResult StartTwoFactorAuthentication(UserRealm_WithAutoRegParams realm, string username,
            string ip, bool sendSms, bool sendPush, string callerName, string machineName, string componentType, bool confirmingEnrollment, int componentCompatibility)
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            // The IP is optional. An empty value or the literal marker "<local_login>" skips the
            // format check, and anything else must parse as a valid address.
            if (!string.IsNullOrEmpty(ip) && ip != "<local_login>")
            {
                ApiParamsValidator.CheckValidIpAddress(ip, "ip");
            }
            ApiParamsValidator.CheckComponentType(componentType, "componentType");

            // Defaults are applied after validation, so the validator sees the realm exactly as
            // the caller sent it.
            realm = RealmUtils.AddRealmDefaults(realm);
            var res = userAuthenticationService.StartTwoFactorAuthenticationInternal(realm, username, ip, null, null,
                sendSms, sendPush, callerName, machineName, componentType, true, confirmingEnrollment);
            // FIDO gets filtered out for Windows Login 2.7 or before, as this was the last release that doesn't support it
            if (componentType == "windows_login" && componentCompatibility < 6)
            {
                Logger.Trace("Filtering out FIDO for Windows Login 2.7");
                // Both the successful and the full type lists are filtered, keeping push but
                // dropping FIDO. With componentCompatibility 5 the filter runs, with 6 it does
                // not, and other component types are never filtered.
                res.SuccessfulTwoFaTypes.FilterAuthenticationTypesForOldComponents(supportsPush: true, supportsFido: false);
                res.AllTwoFaTypes.FilterAuthenticationTypesForOldComponents(supportsPush: true, supportsFido: false);
            }
            return res;
        }

        /// <summary>
        /// The OTP itself is not checked here and is forwarded as given, together with the
        /// self-enrollment key flag.
        /// </summary>
        public AuthResult Authenticate(UserRealm realm, string username, string otp,
            string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey)
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckComponentType(componentType, "componentType");

            return userAuthenticationService.Authenticate(realm, username, otp, null, callerName, machineName, null, componentType, generateSelfEnrollmentKey);
        }

        /// <summary>
        /// Older push poll: it takes no caller or component details, and pushChallengeId is not
        /// validated before forwarding.
        /// </summary>
        public PushChallengeRes CheckPushChallenge(
            UserRealm realm,
            string username,
            string pushChallengeId)
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            return userAuthenticationService.CheckPushChallenge(realm, username, pushChallengeId);
        }

        /// <summary>
        /// Same check as CheckPushChallenge, but it also forwards caller, machine, component type
        /// and the self-enrollment key flag, and returns the richer PushChallengeResult.
        /// </summary>
        public PushChallengeResult CheckPushChallengeNew(
            UserRealm realm,
            string username,
            string pushChallengeId,
            string callerName,
            string machineName,
            string componentType,
            bool generateSelfEnrollmentKey)
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            return userAuthenticationService.CheckPushChallengeNew(realm, username, pushChallengeId, callerName, machineName, componentType, generateSelfEnrollmentKey);
        }

        public AuthResult MakeAssertion(
            UserRealm realm,
            string username,
            string clientResponse,
            string callerName,
            string machineName,
            string componentType,
            bool generateSelfEnrollmentKey)
        {
            // Unlike most entry points here, the realm goes through CheckRealm rather than
            // CheckAuthRealm, and componentType is not validated.
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckNotNullAndNotEmpty(clientResponse, "clientResponse");

            // The trailing null is passed for the service's last parameter; all other values come
            // straight from the caller.
            return userAuthenticationService.MakeAssertion(realm, username, clientResponse, callerName, machineName, componentType, generateSelfEnrollmentKey, null);
        }

        /// <summary>
        /// Returns the options string produced by the service unchanged. componentType here is only
        /// required to be non-empty, not checked with CheckComponentType.
        /// </summary>
        public string MakeCredentialOptions(
            UserRealm realm,
            string username,
            string displayName,
            string callerName,
            string machineName,
            string componentType)
        {
            ApiParamsValidator.CheckRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckNotNullAndNotEmpty(componentType, "componentType");

            return userAuthenticationService.MakeCredentialOptions(realm, username, displayName, callerName, machineName, componentType);
        }

        /// <summary>
        /// The QR parameters are nullable and are forwarded as given. selfEnrollmentKey is not
        /// validated here, but userInput must be non-null.
        /// </summary>
        public SelfEnrollment_Result SelfEnroll(
            UserRealm realm,
            string username,
            string selfEnrollmentKey,
            SelfEnrollment_UserInput userInput,
            string qrImageFormat,
            bool? qrOneBitPixel,
            int? qrSize,
            string callerName,
            string machineName,
            string componentType
        )
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckNotNull(userInput, "userInput");

            return userAuthenticationService.SelfEnroll
                (realm, username, selfEnrollmentKey, userInput, qrImageFormat, qrOneBitPixel, qrSize,
                callerName, machineName, componentType);
        }

        /// <summary>
        /// This is the offline-capable counterpart of Authenticate; the offline state,
        /// compatibility level and offline FIDO list are all passed to AuthenticateAndSyncNew.
        /// </summary>
        public AuthenticateAndSyncResult AuthenticateAndSync(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline,
            UserRealm realm, string username,
            string otp, string offlineOtpsHashSalt,
            string callerName, string machineName, string componentType, bool isAutoSync, bool generateSelfEnrollmentKey, int componentCompatibility, List<WELVALIA.Services.Interfaces.Fido.FidoCredential> offlineFido)
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");
            ApiParamsValidator.CheckComponentType(componentType, "componentType");

            return offlineUserAuthenticationService.AuthenticateAndSyncNew
                (lastUsedOfflineOtps, mrkUsedOffline,
                realm, username, otp, offlineOtpsHashSalt,
                callerName, machineName, componentType, isAutoSync, generateSelfEnrollmentKey, componentCompatibility, offlineFido);
        }

        /// <summary>
        /// Older form of the push poll with sync. It reuses CheckPushChallengeAndSyncNew with
        /// generateSelfEnrollmentKey false, the following flag false and no offline FIDO list, then
        /// cuts the result down to the older response shape.
        /// </summary>
        public PushChallengeAndSyncRes CheckPushChallengeAndSync(
            LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline,
            UserRealm realm,
            string username,
            string pushChallengeId,
            string offlineCacheKey, string offlineOtpsHashSalt,
            string callerName, string machineName, string componentType)
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            var info = offlineUserAuthenticationService.CheckPushChallengeAndSyncNew
                (lastUsedOfflineOtps, mrkUsedOffline, realm, username, pushChallengeId,
                offlineCacheKey, offlineOtpsHashSalt,
                callerName, machineName, componentType,
                false, false, null);

            // Only three values survive: the bare result taken from inside PushChallengeResult,
            // the master recovery key and the offline OTP hashes. Anything else in the full result
            // is dropped.
            return new PushChallengeAndSyncRes()
            {
                PushChallengeResult = info.PushChallengeResult.Result,
                MasterRecoveryKey = info.MasterRecoveryKey,
                OfflineOtpHashes = info.OfflineOtpHashes
            };
        }

        /// <summary>
        /// Makes the same service call as CheckPushChallengeAndSync, but passes the caller's
        /// self-enrollment flag, true for the following flag and the offline FIDO list, then
        /// returns the full result unchanged.
        /// </summary>
        public PushChallengeAndSyncResult CheckPushChallengeAndSyncNew(
            LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline,
            UserRealm realm,
            string username,
            string pushChallengeId,
            string offlineCacheKey, string offlineOtpsHashSalt,
            string callerName, string machineName, string componentType,
            bool generateSelfEnrollmentKey,
            List<WELVALIA.Services.Interfaces.Fido.FidoCredential> offlineFido)
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            var info = offlineUserAuthenticationService.CheckPushChallengeAndSyncNew
                (lastUsedOfflineOtps, mrkUsedOffline, realm, username, pushChallengeId,
                offlineCacheKey, offlineOtpsHashSalt,
                callerName, machineName, componentType,
                generateSelfEnrollmentKey, true, offlineFido);

            return info;
        }

        /// <summary>
        /// Offline counterpart of MakeAssertion. This one validates the realm with CheckAuthRealm
        /// and does not check clientResponse or componentType here.
        /// </summary>
        public AuthenticateAndSyncResult MakeAssertionAndSync(
            LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline,
            UserRealm realm,
            string username,
            string clientResponse, string offlineOtpsHashSalt,
            string callerName, string machineName, string componentType,
            bool generateSelfEnrollmentKey,
            List<WELVALIA.Services.Interfaces.Fido.FidoCredential> offlineFido)
        {
            ApiParamsValidator.CheckAuthRealm(realm, "realm");
            ApiParamsValidator.CheckNotNullAndNotEmpty(username, "username");

            return offlineUserAuthenticationService.MakeAssertionAndSync
                (lastUsedOfflineOtps, mrkUsedOffline,
                realm, username, clientResponse, offlineOtpsHashSalt,
                callerName, machineName, componentType, generateSelfEnrollmentKey, offlineFido);
        }

        /// <summary>
        /// No validation is done; a new finder is built over the storage provider for each call,
        /// and whatever GetRealmId_OrNull returns is passed straight back.
        /// </summary>
        public RealmIdResult FindRealmId(string realmName)
        {
            return new RealmIdFinder(storageProvider).GetRealmId_OrNull(realmName);
        }
    }
}
