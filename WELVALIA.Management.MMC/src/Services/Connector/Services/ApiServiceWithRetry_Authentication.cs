/*
 * Forwards each authentication API operation (component registration, one-time password and push
 * checks, FIDO assertions, self-enrollment, offline sync and realm lookup) to the Service channel
 * held by the AutoRetryableService base class. Each method wraps its single Service call in a
 * lambda, hands it to WithAllTheHelpICanGet and returns that call's result as is. The class keeps
 * no state of its own: the channel comes from the ServiceCreator passed to the constructor, and
 * the arguments are captured by each lambda.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.DTOs;
using System.Windows.Forms;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Fido;

namespace WELVALIA.Services.Connector.Services
{
    /// <summary>
    /// Authentication API client that sends every call through the base class retry wrapper, using
    /// Service as the current channel.
    /// </summary>
    public class ApiServiceWithRetry_Authentication : AutoRetryableService<IApiService_Authentication>, IApiService_Authentication
    {

        /// <summary>
        /// The creator function is handed to the base class, which uses it to build Service.
        /// </summary>
        public ApiServiceWithRetry_Authentication(ServiceCreator createServiceFunction) : base(createServiceFunction) { }

        /// <summary>
        /// The lambda reads the Service property each time it runs rather than a reference taken
        /// before the call, so every run goes through whatever channel the base class holds at that
        /// moment.
        /// </summary>
        public List<ComponentTypeInfoWithSettings> GetComponentTypeSettings(String componentType)
        {
            // Each call sits in a lambda so the wrapper can run it again, possibly on a new
            // Service instance, if it fails.
            return WithAllTheHelpICanGet(() => Service.GetComponentTypeSettings(componentType));
        }
        public ComponentRegistration RegisterComponent(String componentType, string callerName, string machineName, Dictionary<string, string> additionalParams, ComponentState componentState, bool componentStartup, long? getSettingsOnlyAfterVersion)
        {
            // Every argument is captured unchanged, so a retry resends exactly the same request.
            return WithAllTheHelpICanGet(() => Service.RegisterComponent(componentType, callerName, machineName, additionalParams, componentState, componentStartup, getSettingsOnlyAfterVersion));
        }

        public void UnregisterComponent(String componentType, string callerName, string machineName)
        {
            // Calls that return nothing are retried the same way as calls that return a value.
            WithAllTheHelpICanGet(() => Service.UnregisterComponent(componentType, callerName, machineName));
        }

        /// <summary>
        /// No arguments are captured here, so every run of the lambda sends an identical request.
        /// </summary>
        public void DeleteThisComponentApiCredentials()
        {
            WithAllTheHelpICanGet(() => Service.DeleteThisComponentApiCredentials());
        }
        /// <summary>
        /// The parameter object is captured by reference, so a run of the lambda sends whatever
        /// that object holds at that time, not a copy taken on entry.
        /// </summary>
        public AuthResult AuthenticateRadius(RadiusAuthParameters ap)
        {
            return WithAllTheHelpICanGet(() => Service.AuthenticateRadius(ap));
        }

        /// <summary>
        /// The realm uses the DTO type UserRealm_WithAutoRegParams, named in full, unlike the plain
        /// UserRealm taken by the other methods.
        /// </summary>
        public StartTwoFactorResult StartTwoFactorAuthentication(WELVALIA.Services.Interfaces.DTOs.UserRealm_WithAutoRegParams realm, String username, String ip, Boolean sendSms, Boolean sendPush, String callerName, String machineName, String componentType, Boolean confirmingEnrollment, int componentCompatibility)
        {
            // Retrying this call may start the two-factor process, and send SMS or push, more than
            // once.
            return WithAllTheHelpICanGet(
                () =>
                    Service.StartTwoFactorAuthentication(realm, username, ip, sendSms, sendPush, callerName, machineName, componentType, confirmingEnrollment, componentCompatibility));
        }
        public AuthResult Authenticate(UserRealm realm, String username, String otp, String callerName, String machineName, String componentType, bool generateSelfEnrollmentKey)
        {
            // A retried OTP check sends the same code again, so the server may receive it twice.
            return WithAllTheHelpICanGet(() => Service.Authenticate(realm, username, otp, callerName, machineName, componentType, generateSelfEnrollmentKey));
        }
        /// <summary>
        /// This variant takes only realm, user and challenge id and returns PushChallengeRes, while
        /// CheckPushChallengeNew below also takes caller identity and the self-enrollment flag.
        /// </summary>
        public PushChallengeRes CheckPushChallenge(UserRealm realm, String username, String pushChallengeId)
        {
            return WithAllTheHelpICanGet(() => Service.CheckPushChallenge(realm, username, pushChallengeId));
        }
        public PushChallengeResult CheckPushChallengeNew(UserRealm realm, String username, String pushChallengeId, String callerName, String machineName, String componentType, bool generateSelfEnrollmentKey)
        {
            return WithAllTheHelpICanGet(() => Service.CheckPushChallengeNew(realm, username, pushChallengeId, callerName, machineName, componentType, generateSelfEnrollmentKey));
        }

        /// <summary>
        /// The client response string is passed through untouched; this class neither parses nor
        /// checks it.
        /// </summary>
        public AuthResult MakeAssertion(UserRealm realm, string username, string clientResponse, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey)
        {
            return WithAllTheHelpICanGet(() => Service.MakeAssertion(realm, username, clientResponse, callerName, machineName, componentType, generateSelfEnrollmentKey));
        }
        /// <summary>
        /// Returns the credential options as a plain string, which is passed back unchanged to the
        /// caller.
        /// </summary>
        public String MakeCredentialOptions(UserRealm realm, string username, string displayName, string callerName, string machineName, string componentType)
        {
            return WithAllTheHelpICanGet(() => Service.MakeCredentialOptions(realm, username, displayName, callerName, machineName, componentType));
        }

        /// <summary>
        /// The nullable QR options are forwarded as given, so a null value reaches the server as
        /// null and is not replaced by a default here.
        /// </summary>
        public SelfEnrollment_Result SelfEnroll(UserRealm realm, string username, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string qrImageFormat, bool? qrOneBitPixel, int? qrSize, string callerName, string machineName, string componentType)
        {
            return WithAllTheHelpICanGet(() => Service.SelfEnroll(realm, username, selfEnrollmentKey, userInput, qrImageFormat, qrOneBitPixel, qrSize, callerName, machineName, componentType));
        }

        public AuthenticateAndSyncResult AuthenticateAndSync(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline, UserRealm realm, String username, String otp, String offlineOtpsHashSalt, String callerName, String machineName, String componentType, bool isAutoSync, bool generateSelfEnrollmentKey, int componentCompatibility, List<FidoCredential> offlineFido)
        {
            // The offline OTP hashes and FIDO credentials are resent unchanged on every retry.
            return WithAllTheHelpICanGet(() => Service.AuthenticateAndSync(lastUsedOfflineOtps, mrkUsedOffline, realm, username, otp, offlineOtpsHashSalt, callerName, machineName, componentType, isAutoSync, generateSelfEnrollmentKey, componentCompatibility, offlineFido));
        }

        /// <summary>
        /// Unlike CheckPushChallengeAndSyncNew, this variant sends no offline FIDO credentials and
        /// no self-enrollment flag, and returns PushChallengeAndSyncRes.
        /// </summary>
        public PushChallengeAndSyncRes CheckPushChallengeAndSync(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline, UserRealm realm, String username, String pushChallengeId, String offlineCacheKey, String offlineOtpsHashSalt, String callerName, String machineName, String componentType)
        {
            return WithAllTheHelpICanGet(() => Service.CheckPushChallengeAndSync(lastUsedOfflineOtps, mrkUsedOffline, realm, username, pushChallengeId, offlineCacheKey, offlineOtpsHashSalt, callerName, machineName, componentType));
        }

        /// <summary>
        /// The list of offline FIDO credentials is captured by reference, so entries added to it by
        /// the caller during the call would go out on a later run.
        /// </summary>
        public PushChallengeAndSyncResult CheckPushChallengeAndSyncNew(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline, UserRealm realm, String username, String pushChallengeId, String offlineCacheKey, String offlineOtpsHashSalt, String callerName, String machineName, String componentType, bool generateSelfEnrollmentKey, List<FidoCredential> offlineFido)
        {
            return WithAllTheHelpICanGet(() => Service.CheckPushChallengeAndSyncNew(lastUsedOfflineOtps, mrkUsedOffline, realm, username, pushChallengeId, offlineCacheKey, offlineOtpsHashSalt, callerName, machineName, componentType, generateSelfEnrollmentKey, offlineFido));
        }

        /// <summary>
        /// Returns the same AuthenticateAndSyncResult type as AuthenticateAndSync, with a FIDO
        /// client response in place of an OTP.
        /// </summary>
        public AuthenticateAndSyncResult MakeAssertionAndSync(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline, UserRealm realm, String username, String clientResponse, String offlineOtpsHashSalt, String callerName, String machineName, String componentType, bool generateSelfEnrollmentKey, List<FidoCredential> offlineFido)
        {
            return WithAllTheHelpICanGet(() => Service.MakeAssertionAndSync(lastUsedOfflineOtps, mrkUsedOffline, realm, username, clientResponse, offlineOtpsHashSalt, callerName, machineName, componentType, generateSelfEnrollmentKey, offlineFido));
        }

        /// <summary>
        /// Looks up a realm by name only and needs no caller or component identity, unlike the
        /// authentication calls.
        /// </summary>
        public RealmIdResult FindRealmId(String realmName)
        {
            return WithAllTheHelpICanGet(() => Service.FindRealmId(realmName));
        }
    }
}
