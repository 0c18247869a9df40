/*
 * Declares the WCF service contract that authentication components call over HTTP POST. Through it
 * they register themselves, run two-factor logins, enroll credentials and keep an offline login
 * cache in step with the server. A component registers with RegisterComponent and opens a login
 * with StartTwoFactorAuthentication. It then finishes the login in one of three ways: an OTP
 * through Authenticate, a push approval polled through the CheckPushChallenge operations, or a
 * FIDO response through MakeAssertion. Each of these has an AndSync form that also exchanges
 * offline-use data. Operations that take generateSelfEnrollmentKey can hand back the key
 * SelfEnroll expects, and every operation declares WelvaliaFault as its fault contract.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Services.Interfaces.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WELVALIA.Services.Interfaces.Api
{
    /// <summary>
    /// Groups every operation below into one WCF contract and publishes them in Swagger under a
    /// single base path. The interface also inherits IRetryableService, so any implementation must
    /// satisfy that interface as well. All operations use WrappedRequest, so each POST body is one
    /// object whose member names are the C# parameter names. Renaming a parameter therefore changes
    /// the wire format that deployed components send.
    /// </summary>
    [ServiceContract]
    [SwaggerWcf.Attributes.SwaggerWcf("/auth/v2")]
    public interface IApiService_Authentication : IRetryableService
    {
        /// <summary>
        /// Takes a single componentType string but returns a list, so callers must handle zero
        /// entries or several entries rather than assume exactly one. This operation carries no
        /// caller or machine identity parameters, unlike most operations in this contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Gets settings for a component type.", "Currently, only \"windows_login\" component type can be used.")]
        List<ApiDTOs.ComponentTypeInfoWithSettings> GetComponentTypeSettings(string componentType);

        /// <summary>
        /// This is the only operation here whose machineName is documented in Swagger; everywhere
        /// else machineName and callerName are hidden. Hidden parameters stay in the wrapped
        /// request body and are still sent; they are only left out of the generated documentation.
        /// getSettingsOnlyAfterVersion is nullable, so null applies no version filter. A component
        /// that cached settings at version 7 passes 7, and then only settings newer than 7 can come
        /// back. componentStartup is a plain bool, so a caller sets it true on its first call after
        /// starting and false on the repeated calls.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Registers component to the component/computer list.", "Authentication components use this to register themselves to the Authentication server. Then, the component will be visible in the component list of the specified component type (allows administrators to set up the component (Enabled, Allow Non-2FA users) and generating MRK for the component). Call this repeatedly (e.g. before each user authentication) to obtain current settings for the component and handle possible component renaming (by sending different machineName).")]
        ApiDTOs.ComponentRegistration RegisterComponent(
            [Description("Type of the authentication component. For custom components, use \"custom\".")]
            string componentType,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [Description("Name of the computer where the component runs. Will be visible in the component list. Sending different name causes the component to be renamed. If the component was registered using an invitation, renames its invited computer, too.")]
            string machineName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            Dictionary<string, string> additionalParams,
            ApiDTOs.ComponentState componentState,
            [Description("If this is the first time the component registers after its startup (component startup event will be logged).")]
            bool componentStartup,
            [Description("If specified, settings with this or older version will not be returned. Use this if settings are being cached locally.")]
            long? getSettingsOnlyAfterVersion);

        /// <summary>
        /// Takes the same componentType, callerName and machineName trio as RegisterComponent, but
        /// no state and no settings version. It returns nothing, so a failure surfaces only as a
        /// fault. Both identity strings are hidden from Swagger here, so only componentType appears
        /// in the generated documentation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Unregisters component from the component/computer list.", "Authentication components use this to unregister themselves from the Authentication server.")]
        void UnregisterComponent(
            [Description("Type of the authentication component. For custom components, use \"custom\".")]
            string componentType,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName);

        /// <summary>
        /// Has no parameters: the credentials it acts on come from the connection itself, not from
        /// the request body. Its reach is wider than UnregisterComponent, because it also drops
        /// every registered component that uses those credentials. After it succeeds, a caller
        /// cannot count on the same credentials to authenticate later calls.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Deletes currently used component API credentials.", "Deletes component API credentials (invited computer) currently used for authentication in this connection. Additionally deletes all registered components which use these API credentials.")]
        void DeleteThisComponentApiCredentials();

        /// <summary>
        /// Takes one RadiusAuthParameters object, which the wrapped body carries under the member
        /// name ap. Its signature has no separate component type, caller or machine parameters. It
        /// returns the same AuthResult type as Authenticate and MakeAssertion, so result handling
        /// can be shared across these paths.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Processes one step of RADIUS authentication.", "Allows various options to authenticate a single input from the user (e.g. OTP only or password+OTP).")]
        AuthResult AuthenticateRadius(RadiusAuthParameters ap);

        /// <summary>
        /// Opens every interactive login path. Its result supplies the pushChallengeId and
        /// offlineCacheKey values that the CheckPushChallenge operations take later. It is the only
        /// operation here whose realm parameter is UserRealm_WithAutoRegParams rather than
        /// UserRealm. Setting sendSms or sendPush to false suppresses that delivery for this login
        /// only. componentCompatibility is a hidden int that also appears on AuthenticateAndSync.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Starts 2FA for the user.", "Call this before Authenticate or CheckPushChallenge. Sends push or SMS to the user if applicable. Returns information about available 2FA types (to show the correct GUI to the user).")]
        ApiDTOs.StartTwoFactorResult StartTwoFactorAuthentication(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm_WithAutoRegParams realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("User's IP address (if can be obtained). Used for whitelisting.")]
            string ip,
            [Description("If SMS can be used (if false, SMS will not be sent).")]
            bool sendSms,
            [Description("If push can be used (if false, push will not be sent).")]
            bool sendPush,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\". Needs to be specified to be able to evaluate whitelisting and to show the correct type in the push notification.")]
            string componentType,
            [Description("If logging in using the last self-enrolled credential is required (used to confirm self-enrollment). If not allowed, self-enrollment will be canceled.")]
            bool confirmingEnrollment,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            int componentCompatibility
            );

        /// <summary>
        /// Handles the OTP path without any offline data exchange; AuthenticateAndSync is the
        /// variant that also syncs the offline cache. When generateSelfEnrollmentKey is true, the
        /// AuthResult carries the key that SelfEnroll requires as its selfEnrollmentKey argument.
        /// Passing false leaves the caller with no key to pass to SelfEnroll.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Verifies 2FA for user.", "Call StartTwoFactorAuthentication before to prepare the user for 2FA.")]
        AuthResult Authenticate(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("One time password entered to the OTP field by the user.")]
            string otp,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\". Needs to be specified to be able to evaluate MRK.")]
            string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")]
            bool generateSelfEnrollmentKey);

        /// <summary>
        /// Accepts only realm, username and the challenge id, with no component identity and no
        /// self-enrollment flag. A push login polled this way therefore cannot yield a
        /// selfEnrollmentKey. The caller keeps polling while the returned code means unchanged, and
        /// stops on approval or abort.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Checks if the user approved push notification.", "Call StartTwoFactorAuthentication before to prepare the user for 2FA. Call this repeatedly (e.g. every second). Possible return values: 0 - nothing has changed yet (ask again e.g. in one second), 1 - user approved push, 3 - aborted (do not ask again).")]
        PushChallengeRes CheckPushChallenge(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("Obtained from result of StartTwoFactorAuthentication.")]
            string pushChallengeId);

        /// <summary>
        /// Takes the same three values as CheckPushChallenge plus caller, machine, component type
        /// and generateSelfEnrollmentKey. It returns the PushChallengeResult type instead of
        /// PushChallengeRes. This is the push-polling operation to use when the login has to
        /// produce a self-enrollment key.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Checks if the user approved push notification.", "Call StartTwoFactorAuthentication before to prepare the user for 2FA. Call this repeatedly (e.g. every second).")]
        PushChallengeResult CheckPushChallengeNew(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("Obtained from result of StartTwoFactorAuthentication.")]
            string pushChallengeId,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\".")]
            string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")]
            bool generateSelfEnrollmentKey);

        /// <summary>
        /// Has the same parameter shape as Authenticate, with clientResponse in place of otp, and
        /// returns the same AuthResult type. The authenticator's response travels as a single
        /// string. Any parsing of that response happens on the server side of this contract, not in
        /// the wrapped request.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Verifies authentication response from FIDO authenticator.", null)]
        AuthResult MakeAssertion(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("Authentication response from the FIDO authenticator.")]
            string clientResponse,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\".")]
            string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")]
            bool generateSelfEnrollmentKey);

        /// <summary>
        /// Returns the options as a plain string rather than a typed DTO, so the caller passes them
        /// on to the authenticator as they are. displayName is a parameter only this operation
        /// takes. Its caller, machine and component type parameters match those of SelfEnroll,
        /// which also needs the component type to pick the FIDO origin.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Obtains FIDO options (challenge to be signed, etc.) to be passed to FIDO authenticator during registration process.", null)]
        string MakeCredentialOptions(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("Human readable name for the user account.")]
            string displayName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\". Needs to be specified to be able to determine correct FIDO origin.")]
            string componentType);

        /// <summary>
        /// selfEnrollmentKey comes from an earlier Authenticate, CheckPushChallengeNew,
        /// MakeAssertion or AndSync call made with generateSelfEnrollmentKey set to true.
        /// qrOneBitPixel and qrSize are nullable and can be sent as null, while qrImageFormat is a
        /// free string rather than an enum. The result type is SelfEnrollment_Result from ApiDTOs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Self-enrollment of a user.", "User can complete configuration of authentication types enabled by the admin.")]
        ApiDTOs.SelfEnrollment_Result SelfEnroll(
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("If the user already has some functional authentication type, a key returned from an authentication is required.")]
            string selfEnrollmentKey,
            [Description("Data for self-enrollment entered by the user.")]
            ApiDTOs.SelfEnrollment_UserInput userInput,
            [Description("Image format to be used (Png / Bmp) to save QR code")]
            string qrImageFormat,
            [Description("If true, one bit of color per pixel will be used (B/W)")]
            bool? qrOneBitPixel,
            [Description("QR code size in pixels")]
            int? qrSize,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\". Needs to be specified to be able to determine correct FIDO origin.")]
            string componentType);

        /// <summary>
        /// Has the widest signature in the contract. It reports offline OTP use and offline FIDO
        /// use, verifies the OTP, and returns data for later offline logins. isAutoSync and
        /// componentCompatibility appear on this sync operation alone.
        /// IncreaseMaxItemsInObjectGraph with Limit 2100 is applied only here, on
        /// CheckPushChallengeAndSyncNew and on MakeAssertionAndSync. These three operations return
        /// offline sync data.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph(Limit = 2100)]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Verifies 2FA for the user and synchronizes offline data.", "Returns data to be stored by the component for logins without available Authentication server.")]
        AuthenticateAndSyncResult AuthenticateAndSync(
            [Description("Information about authentications made without contacting Authentication server.")]
            LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            bool? mrkUsedOffline,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("One time password entered to the OTP field by the user.")]
            string otp,
            [Description("Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).")]
            string offlineOtpsHashSalt,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\".")]
            string componentType,
            [Description("If this is a postponed authentication done to synchronize offline cache when the component became online.")]
            bool isAutoSync,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")]
            bool generateSelfEnrollmentKey,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            int componentCompatibility,
            [Description("Data required to update FIDO key after using it in offline mode.")]
            List<FidoCredential> offlineFido);

        /// <summary>
        /// Unlike its New counterpart, this operation has no generateSelfEnrollmentKey, no
        /// offlineFido list and no IncreaseMaxItemsInObjectGraph attribute. It returns
        /// PushChallengeAndSyncRes. offlineCacheKey is the value returned earlier by
        /// StartTwoFactorAuthentication for the same login.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Checks if the user approved push notification and synchronizes offline data.", "Returns data to be stored by the component for logins without available Authentication server.")]
        PushChallengeAndSyncRes CheckPushChallengeAndSync(
            [Description("Information about authentications made without contacting Authentication server.")]
            LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            bool? mrkUsedOffline,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("Obtained from result of StartTwoFactorAuthentication.")]
            string pushChallengeId,
            [Description("Returned from StartTwoFactorAuthentication.")]
            string offlineCacheKey,
            [Description("Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).")]
            string offlineOtpsHashSalt,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\".")]
            string componentType);

        /// <summary>
        /// Takes the same parameters as CheckPushChallengeAndSync and adds
        /// generateSelfEnrollmentKey and offlineFido. It carries the IncreaseMaxItemsInObjectGraph
        /// limit of 2100 and returns PushChallengeAndSyncResult. A caller moving from the other
        /// operation must send the two extra members in the wrapped body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph(Limit = 2100)]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Checks if the user approved push notification and synchronizes offline data.", "Returns data to be stored by the component for logins without available Authentication server.")]
        PushChallengeAndSyncResult CheckPushChallengeAndSyncNew(
            [Description("Information about authentications made without contacting Authentication server.")]
            LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            bool? mrkUsedOffline,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("Obtained from result of StartTwoFactorAuthentication.")]
            string pushChallengeId,
            [Description("Returned from StartTwoFactorAuthentication.")]
            string offlineCacheKey,
            [Description("Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).")]
            string offlineOtpsHashSalt,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\".")]
            string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")]
            bool generateSelfEnrollmentKey,
            [Description("Data required to update FIDO key after using it in offline mode.")]
            List<FidoCredential> offlineFido);

        /// <summary>
        /// Mirrors AuthenticateAndSync, with clientResponse in place of otp, and returns the same
        /// AuthenticateAndSyncResult type. It has no isAutoSync flag and no componentCompatibility
        /// parameter, so a postponed offline sync has to go through AuthenticateAndSync.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [IncreaseMaxItemsInObjectGraph(Limit = 2100)]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Verifies authentication response from FIDO authenticator and synchronizes offline data.", "Returns data to be stored by the component for logins without available Authentication server.")]
        AuthenticateAndSyncResult MakeAssertionAndSync(
            [Description("Information about authentications made without contacting Authentication server.")]
            LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            bool? mrkUsedOffline,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
            UserRealm realm,
            [Description("For domain users, use samAccountName.")]
            string username,
            [Description("Authentication response from the FIDO authenticator.")]
            string clientResponse,
            [Description("Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).")]
            string offlineOtpsHashSalt,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string callerName,
            [SwaggerWcf.Attributes.SwaggerWcfHidden]
            string machineName,
            [Description("Type of the authentication component. For custom components, use \"custom\".")]
            string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")]
            bool generateSelfEnrollmentKey,
            [Description("Data required to update FIDO key after using it in offline mode.")]
            List<FidoCredential> offlineFido);

        /// <summary>
        /// Its attributes are listed in a different order from the other operations, which has no
        /// effect in C#. It takes only realmName and no caller, machine or component type, and the
        /// answer comes back wrapped in a RealmIdResult DTO.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcf.Attributes.SwaggerWcfPath("Finds realm ID.", "Usable for components which are not always able to retrieve their realm ID (e.g. GUID of the domain when the domain controller is not accessible). Returns null if not found.")]
        ApiDTOs.RealmIdResult FindRealmId(
            [Description("Name of the realm (e.g. domain name).")]
            string realmName);
    }
}
