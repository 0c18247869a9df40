using SwaggerWcf.Attributes;
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.ServiceModel;
using System.ComponentModel;
using WELVALIA.Services.Interfaces.Services;
using System.ServiceModel.Web;
using WELVALIA.Services.Interfaces.Fido;

namespace WELVALIA.Services.Interfaces.Api
{
    /// <summary>
    /// Every operation is a POST with a wrapped request body, so each parameter name is a key in
    /// the request body. Renaming a parameter, even one marked SwaggerWcfHidden, changes the wire
    /// contract for components already calling it.
    /// </summary>
    [ServiceContract]
    [SwaggerWcf("/auth/v2")]
    public interface IApiService_Authentication : IRetryableService
    {
        /// <summary>
        /// Gets settings for a component type.
        /// </summary>
        /// <param name="componentType">Currently, only "windows_login" component type can be used.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Gets settings for a component type.",
            Notes = @"Currently, only ""windows_login"" component type can be used.")]
        List<ComponentTypeInfoWithSettings> GetComponentTypeSettings(string componentType);

        /// <summary>
        /// Registers component to the component/computer list.
        /// </summary>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom".</param>
        /// <param name="machineName">Name of the computer where the component runs. Will be visible in the component list. Sending different name causes the component to be renamed. If the component was registered using an invitation, renames its invited computer, too.</param>
        /// <param name="getSettingsOnlyAfterVersion">If specified, settings with this or older version will not be returned. Use this if settings are being cached locally.</param>
        /// <param name="componentStartup">If this is the first time the component registers after its startup (component startup event will be logged).</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Registers component to the component/computer list.",
            Notes = "Authentication components use this to register themselves to the Authentication server. " +
            "Then, the component will be visible in the component list of the specified component type " +
            "(allows administrators to set up the component (Enabled, Allow Non-2FA users) and generating MRK for the component). " +
            "Call this repeatedly (e.g. before each user authentication) to obtain current settings for the component and handle possible component renaming (by sending different machineName).", Ignore = false)]
        ComponentRegistration RegisterComponent([Description(@"Type of the authentication component. For custom components, use ""custom"".")] string componentType,
            [SwaggerWcfHidden] string callerName, [Description(@"Name of the computer where the component runs. Will be visible in the component list. Sending different name causes the component to be renamed. If the component was registered using an invitation, renames its invited computer, too.")] string machineName, [SwaggerWcfHidden] Dictionary<string, string> additionalParams, ComponentState componentState,
            [Description(@"If this is the first time the component registers after its startup (component startup event will be logged).")] bool componentStartup, 
            [Description(@"If specified, settings with this or older version will not be returned. Use this if settings are being cached locally.")] long? getSettingsOnlyAfterVersion);

        /// <summary>
        /// Unregisters component from the component/computer list.
        /// </summary>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom".</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Unregisters component from the component/computer list.",
            Notes = "Authentication components use this to unregister themselves from the Authentication server.")]
        void UnregisterComponent([Description(@"Type of the authentication component. For custom components, use ""custom"".")] string componentType,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName);

        /// <summary>
        /// Deletes currently used component API credentials.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Deletes currently used component API credentials.",
            Notes = "Deletes component API credentials (invited computer) currently used for authentication in this connection. " +
            "Additionally deletes all registered components which use these API credentials.", Ignore = false)]
        void DeleteThisComponentApiCredentials();

        /// <summary>
        /// Processes one step of RADIUS authentication.
        /// </summary>
        /// <param name="ap">RADIUS authentication parameters.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Processes one step of RADIUS authentication.",
            Notes = "Allows various options to authenticate a single input from the user (e.g. OTP only or password+OTP).")]
        AuthResult AuthenticateRadius(RadiusAuthParameters ap);

        /// <summary>
        /// Starts 2FA for the user.
        /// </summary>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="ip">User's IP address (if can be obtained). Used for whitelisting.</param>
        /// <param name="sendSms">If SMS can be used (if false, SMS will not be sent).</param>
        /// <param name="sendPush">If push can be used (if false, push will not be sent).</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom". Needs to be specified to be able to evaluate whitelisting and to show the correct type in the push notification.</param>
        /// <param name="confirmingEnrollment">If logging in using the last self-enrolled credential is required (used to confirm self-enrollment). If not allowed, self-enrollment will be canceled.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            Summary = "Starts 2FA for the user.",
            Notes = "Call this before Authenticate or CheckPushChallenge. Sends push or SMS to the user if applicable. Returns information about available 2FA types (to show the correct GUI to the user).")]
        StartTwoFactorResult StartTwoFactorAuthentication([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm_WithAutoRegParams realm, 
            [Description("For domain users, use samAccountName.")] string username, [Description("User's IP address (if can be obtained). Used for whitelisting.")] string ip,
            [Description("If SMS can be used (if false, SMS will not be sent).")] bool sendSms, [Description("If push can be used (if false, push will not be sent).") ] bool sendPush,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"". Needs to be specified to be able to evaluate whitelisting and to show the correct type in the push notification.")] string componentType,
            [Description("If logging in using the last self-enrolled credential is required (used to confirm self-enrollment). If not allowed, self-enrollment will be canceled.")] bool confirmingEnrollment, [SwaggerWcfHidden] int componentCompatibility);

        /// <summary>
        /// Verifies 2FA for user.
        /// </summary>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="otp">One time password entered to the OTP field by the user.</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom". Needs to be specified to be able to evaluate MRK.</param>
        /// <param name="generateSelfEnrollmentKey">If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            Summary = "Verifies 2FA for user.",
            Notes = "Call StartTwoFactorAuthentication before to prepare the user for 2FA.")]
        AuthResult Authenticate([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, 
            [Description("For domain users, use samAccountName.")] string username, [Description("One time password entered to the OTP field by the user.")] string otp,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"". Needs to be specified to be able to evaluate MRK.")] string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")] bool generateSelfEnrollmentKey);

        /// <summary>
        /// Checks if the user approved push notification.
        /// </summary>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="pushChallengeId">Obtained from result of StartTwoFactorAuthentication.</param>
        /// <returns>One of the values of PushChallengeRes.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            Summary = "Checks if the user approved push notification.",
            Notes = @"Call StartTwoFactorAuthentication before to prepare the user for 2FA. Call this repeatedly (e.g. every second). Possible return values: 0 - nothing has changed yet (ask again e.g. in one second), 1 - user approved push, 3 - aborted (do not ask again).")]
        PushChallengeRes CheckPushChallenge([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username, [Description("Obtained from result of StartTwoFactorAuthentication.")] string pushChallengeId);

        /// <summary>
        /// Checks if the user approved push notification.
        /// </summary>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="pushChallengeId">Obtained from result of StartTwoFactorAuthentication.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            Summary = "Checks if the user approved push notification.",
            Notes = "Call StartTwoFactorAuthentication before to prepare the user for 2FA. Call this repeatedly (e.g. every second).")]
        PushChallengeResult CheckPushChallengeNew([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username, [Description("Obtained from result of StartTwoFactorAuthentication.")] string pushChallengeId,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"".")] string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")] bool generateSelfEnrollmentKey);

        /// <summary>
        /// Verifies authentication response from FIDO authenticator.
        /// </summary>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="clientResponse">Authentication response from the FIDO authenticator.</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom".</param>
        /// <param name="generateSelfEnrollmentKey">If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Verifies authentication response from FIDO authenticator.")]
        AuthResult MakeAssertion([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, [Description("For domain users, use samAccountName.")] string username, 
            [Description("Authentication response from the FIDO authenticator.")] string clientResponse,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"".")] string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")] bool generateSelfEnrollmentKey);

        /// <summary>
        /// Obtains FIDO options (challenge to be signed, etc.) to be passed to FIDO authenticator during registration process.
        /// </summary>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="displayName">Human readable name for the user account.</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom". Needs to be specified to be able to determine correct FIDO origin.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Obtains FIDO options (challenge to be signed, etc.) to be passed to FIDO authenticator during registration process.")]
        string MakeCredentialOptions([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm, [Description("For domain users, use samAccountName.")] string username,
            [Description("Human readable name for the user account.")] string displayName,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"". Needs to be specified to be able to determine correct FIDO origin.")] string componentType);

        /// <summary>
        /// Self-enrollment of a user.
        /// </summary>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="selfEnrollmentKey">If the user already has some functional authentication type, a key returned from an authentication is required.</param>
        /// <param name="userInput">Data for self-enrollment entered by the user.</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom". Needs to be specified to be able to determine correct FIDO origin.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            Summary = "Self-enrollment of a user.",
            Notes = "User can complete configuration of authentication types enabled by the admin.")]
        SelfEnrollment_Result SelfEnroll([Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username,
            [Description("If the user already has some functional authentication type, a key returned from an authentication is required.")] string selfEnrollmentKey,
            [Description("Data for self-enrollment entered by the user.")] SelfEnrollment_UserInput userInput,
            [Description(@"Image format to be used (Png / Bmp) to save QR code")] string qrImageFormat, [Description("If true, one bit of color per pixel will be used (B/W)")] bool? qrOneBitPixel,
            [Description("QR code size in pixels")] int? qrSize, [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description("Type of the authentication component. For custom components, use \"custom\". Needs to be specified to be able to determine correct FIDO origin.")] string componentType);

        /// <summary>
        /// Verifies 2FA for the user and synchronizes offline data.
        /// </summary>
        /// <param name="lastUsedOfflineOtps">Information about authentications made without contacting Authentication server.</param>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="otp">One time password entered to the OTP field by the user.</param>
        /// <param name="offlineOtpsHashSalt">Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom".</param>
        /// <param name="isAutoSync">If this is a postponed authentication done to synchronize offline cache when the component became online.</param>
        /// <param name="generateSelfEnrollmentKey">If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.</param>
        /// <param name="offlineFido">Data required to update FIDO key after using it in offline mode.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [IncreaseMaxItemsInObjectGraph(Limit = Constants.WELVALIAConstants.MAX_ITEMS_IN_OBJECT_GRAPH_2100)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Verifies 2FA for the user and synchronizes offline data.",
            Notes = "Returns data to be stored by the component for logins without available Authentication server.")]
        AuthenticateAndSyncResult AuthenticateAndSync([Description("Information about authentications made without contacting Authentication server.")] LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            [SwaggerWcfHidden] bool? mrkUsedOffline,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username, [Description("One time password entered to the OTP field by the user.")] string otp, [Description("Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).")] string offlineOtpsHashSalt,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"".")] string componentType,
            [Description("If this is a postponed authentication done to synchronize offline cache when the component became online.")] bool isAutoSync,
            [Description(@"If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")] bool generateSelfEnrollmentKey,
            [SwaggerWcfHidden] int componentCompatibility,
            [Description("Data required to update FIDO key after using it in offline mode.")] List<FidoCredential> offlineFido);

        /// <summary>
        /// Checks if the user approved push notification and synchronizes offline data.
        /// </summary>
        /// <param name="lastUsedOfflineOtps">Information about authentications made without contacting Authentication server.</param>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="pushChallengeId">Obtained from result of StartTwoFactorAuthentication.</param>
        /// <param name="offlineCacheKey">Returned from StartTwoFactorAuthentication.</param>
        /// <param name="offlineOtpsHashSalt">Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom".</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Checks if the user approved push notification and synchronizes offline data.",
            Notes = "Returns data to be stored by the component for logins without available Authentication server.")]
        PushChallengeAndSyncRes CheckPushChallengeAndSync([Description("Information about authentications made without contacting Authentication server.")] LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            [SwaggerWcfHidden] bool? mrkUsedOffline,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username, [Description("Obtained from result of StartTwoFactorAuthentication.")] string pushChallengeId, [Description("Returned from StartTwoFactorAuthentication.")] string offlineCacheKey, [Description("Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).")] string offlineOtpsHashSalt,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"".")] string componentType);

        /// <summary>
        /// Checks if the user approved push notification and synchronizes offline data.
        /// </summary>
        /// <param name="lastUsedOfflineOtps">Information about authentications made without contacting Authentication server.</param>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="pushChallengeId">Obtained from result of StartTwoFactorAuthentication.</param>
        /// <param name="offlineCacheKey">Returned from StartTwoFactorAuthentication.</param>
        /// <param name="offlineOtpsHashSalt">Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom".</param>
        /// <param name="generateSelfEnrollmentKey">If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.</param>
        /// <param name="offlineFido">Data required to update FIDO key after using it in offline mode.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [IncreaseMaxItemsInObjectGraph(Limit = Constants.WELVALIAConstants.MAX_ITEMS_IN_OBJECT_GRAPH_2100)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Checks if the user approved push notification and synchronizes offline data.",
            Notes = "Returns data to be stored by the component for logins without available Authentication server.")]
        PushChallengeAndSyncResult CheckPushChallengeAndSyncNew([Description("Information about authentications made without contacting Authentication server.")] LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            [SwaggerWcfHidden] bool? mrkUsedOffline,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username, [Description("Obtained from result of StartTwoFactorAuthentication.")] string pushChallengeId, [Description("Returned from StartTwoFactorAuthentication.")] string offlineCacheKey, [Description("Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).")] string offlineOtpsHashSalt,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"".")] string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")] bool generateSelfEnrollmentKey,
            [Description("Data required to update FIDO key after using it in offline mode.")] List<FidoCredential> offlineFido);

        /// <summary>
        /// Verifies authentication response from FIDO authenticator and synchronizes offline data.
        /// </summary>
        /// <param name="lastUsedOfflineOtps">Information about authentications made without contacting Authentication server.</param>
        /// <param name="realm">User's realm. In AD mode, send null to authentication methods to use the default domain.</param>
        /// <param name="username">For domain users, use samAccountName.</param>
        /// <param name="clientResponse">Authentication response from the FIDO authenticator.</param>
        /// <param name="offlineOtpsHashSalt">Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).</param>
        /// <param name="componentType">Type of the authentication component. For custom components, use "custom".</param>
        /// <param name="generateSelfEnrollmentKey">If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.</param>
        /// <param name="offlineFido">Data required to update FIDO key after using it in offline mode.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [IncreaseMaxItemsInObjectGraph(Limit = Constants.WELVALIAConstants.MAX_ITEMS_IN_OBJECT_GRAPH_2100)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(Summary = "Verifies authentication response from FIDO authenticator and synchronizes offline data.",
            Notes = "Returns data to be stored by the component for logins without available Authentication server.")]
        AuthenticateAndSyncResult MakeAssertionAndSync([Description("Information about authentications made without contacting Authentication server.")] LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            [SwaggerWcfHidden] bool? mrkUsedOffline,
            [Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")] UserRealm realm,
            [Description("For domain users, use samAccountName.")] string username, [Description("Authentication response from the FIDO authenticator.")] string clientResponse, [Description("Salt used to hash offline OTPs. Use some unique identifier of the user (e.g. SID).")] string offlineOtpsHashSalt,
            [SwaggerWcfHidden] string callerName, [SwaggerWcfHidden] string machineName, [Description(@"Type of the authentication component. For custom components, use ""custom"".")] string componentType,
            [Description("If the user is authenticating to do self-enrollment. In such case, selfEnrollmentKey will be returned and has to be provided to SelfEnroll.")] bool generateSelfEnrollmentKey,
            [Description("Data required to update FIDO key after using it in offline mode.")] List<FidoCredential> offlineFido);

        /// <summary>
        /// Finds realm ID.
        /// </summary>
        /// <param name="realmName">Name of the realm (e.g. domain name).</param>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(
            Summary = "Finds realm ID.",
            Notes = "Usable for components which are not always able to retrieve their realm ID (e.g. GUID of the domain when the domain controller is not accessible). Returns null if not found.")]
        RealmIdResult FindRealmId([Description("Name of the realm (e.g. domain name).")] string realmName);
    }
}
