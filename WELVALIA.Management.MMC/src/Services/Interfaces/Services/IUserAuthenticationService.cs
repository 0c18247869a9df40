/*
 * WCF contract, inheriting Ping from IRetryableService, for online two-factor authentication:
 * starting an attempt, listing available methods, checking OTPs, push challenges and FIDO
 * assertions, and self-enrollment. Only members marked OperationContract are exposed as WCF
 * operations, and those report failures as WelvaliaFault. The rest, including every
 * Internal-suffixed method, are plain interface members that callers reach only through an
 * implementation. Several exposed methods have unexposed counterparts with different result types
 * or extra caller, machine and component arguments.
 */
using System.Collections.Generic;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Fido;

namespace WELVALIA.Services.Interfaces.Services {
    // In WCF, OperationContractAttribute indicates which methods should be 
    // exposed through the service interface, while ServiceContractAttribute specifies 
    // what should be exposed through the endpoints. 
    [ServiceContract]
    public interface IUserAuthenticationService: IRetryableService {
        /// <summary>
        /// MessageParameter puts wlComponent on the wire under the name component.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        TwoFactorAuthenticationTypes StartTwoFactorAuthentication(UserRealm_WithAutoRegParams realm, string username, string ip, [MessageParameter(Name = "component")] WhitelistComponent wlComponent);
        /// <summary>
        /// Same parameters as StartTwoFactorAuthentication, but without the MessageParameter
        /// rename, so wlComponent keeps its own name on the wire.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent wlComponent);
        /// <summary>
        /// Adds a PushComponent and returns Start2FaResult instead of TwoFactorAuthenticationTypes.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        Start2FaResult StartTwoFactorAuthenticationWithPush(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent);
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        TwoFactorAuthenticationTypes GetAuthenticationTypes(UserRealm realm, string username);
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        TwoFactorAuthenticationTypes GetAuthenticationTypesWithPush(UserRealm realm, string username);
        
        /// <summary>
        /// Exposed OTP check; AuthenticateInternal declares the same parameters but is not a WCF
        /// operation.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        AuthResult Authenticate(UserRealm realm, string username, string otp, string computername, string callerName, string machineName, MrkComponent? mrkComponent, string componentType, bool generateSelfEnrollmentKey);
        /// <summary>
        /// Not a WCF operation; explicit soft and hard AuthenticationModeAndCounter values and an
        /// allowTextMessage flag replace Authenticate's computername and MrkComponent.
        /// </summary>
        AuthResult AuthenticateExact(UserRealm realm, string username, string otp, string callerName, string machineName, string componentType, AuthenticationModeAndCounter soft, AuthenticationModeAndCounter hard, bool allowTextMessage, bool generateSelfEnrollmentKey);
        /// <summary>
        /// Returns PushChallengeRes, while the unexposed push-check variants return
        /// PushChallengeResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        PushChallengeRes CheckPushChallenge(UserRealm realm, string username, string pushChallengeId);
        /// <summary>
        /// Not a WCF operation; adds the caller, machine, component type and self-enrollment
        /// arguments to CheckPushChallenge.
        /// </summary>
        PushChallengeResult CheckPushChallengeNew(UserRealm realm, string username, string pushChallengeId, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey);
        /// <summary>
        /// Not a WCF operation; the FIDO client response is a single string, and offlineFido
        /// carries the FidoCredential entries.
        /// </summary>
        AuthResult MakeAssertion(UserRealm realm, string username, string clientResponse, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey, List<FidoCredential> offlineFido);
        string GetPushChallengeOfflineCacheKey(string pushChallengeId);
        /// <summary>
        /// Unlike the exposed Start methods, both component arguments are nullable here, and
        /// sendSms and sendPush choose which messages to send.
        /// </summary>
        StartTwoFactorResult StartTwoFactorAuthenticationInternal(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent? wlComponent, PushComponent? pushComponent, bool sendSms, bool sendPush, string callerName, string machineName, string componentType, bool skipAuthenticationTypeSpecificErrors, bool confirmingEnrollment);
        AuthResult AuthenticateInternal(UserRealm realm, string username, string otp, string computername, string callerName, string machineName, MrkComponent? mrkComponent, string componentType, bool generateSelfEnrollmentKey);
        PushChallengeResult CheckPushChallengeInternal(UserRealm realm, string username, string pushChallengeId, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey);
        bool HasTwoFactorEnabledInternal(UserRealm_WithAutoRegParams realm, string username);
        string MakeCredentialOptions(UserRealm realm, string username, string displayName, string callerName, string machineName, string componentType);
        /// <summary>
        /// qrOneBitPixel and qrSize are nullable, so callers can leave them unset, while
        /// qrImageFormat is a string.
        /// </summary>
        SelfEnrollment_Result SelfEnroll(UserRealm realm, string username, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string qrImageFormat, bool? qrOneBitPixel, int? qrSize, string callerName, string machineName, string componentType);        
    }
    
}
