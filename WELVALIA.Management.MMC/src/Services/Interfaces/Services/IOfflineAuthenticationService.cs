/*
 * WCF contract for two-factor authentication with offline sync, inheriting the Ping operation from
 * IRetryableService. Members marked OperationContract are exposed as WCF operations and report
 * failures as WelvaliaFault. Those without it, the New-suffixed sync methods and
 * MakeAssertionAndSync, are not exposed by WCF and can only be called directly on an
 * implementation. Exposed sync methods take LastUsedOfflineOtpHashes and an optional MrkComponent,
 * while the unexposed ones take the WithOffsets variant, an mrkUsedOffline flag and a list of
 * offline FIDO credentials.
 */
using System.Collections.Generic;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Fido;

namespace WELVALIA.Services.Interfaces.Services {
    [ServiceContract]
    public interface IOfflineAuthenticationService: IRetryableService {
        /// <summary>
        /// MessageParameter puts wlComponent on the wire under the name component, so clients must
        /// send it as component.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        TwoFactorAuthenticationTypes StartTwoFactorAuthentication(UserRealm_WithAutoRegParams realm, string username, string ip, [MessageParameter(Name = "component")] WhitelistComponent wlComponent);
        /// <summary>
        /// Unlike StartTwoFactorAuthentication, this also takes a PushComponent and returns
        /// Start2FaResult instead of TwoFactorAuthenticationTypes.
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
        /// Not a WCF operation; compared with AuthenticateAndSync it adds isAutoSync,
        /// generateSelfEnrollmentKey, an int component compatibility and offline FIDO credentials,
        /// and drops computername.
        /// </summary>
        AuthenticateAndSyncResult AuthenticateAndSyncNew(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            bool? mrkUsedOffline, UserRealm realm, string username, string otp,
            string offlineOtpsHashSalt, string callerName,
            string machineName, string componentType, bool isAutoSync,
            bool generateSelfEnrollmentKey, int componentCompatibility, List<FidoCredential> offlineFido);
        /// <summary>
        /// Exposed sync variant that identifies the component through computername and a nullable
        /// MrkComponent rather than a componentType string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        AuthenticateAndSyncResult AuthenticateAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps,
            UserRealm realm, string username, string computername, string otp, string offlineOtpsHashSalt, string callerName,
            string machineName, MrkComponent? mrkComponent);
        /// <summary>
        /// Not a WCF operation; a push challenge is checked by its id together with an offline
        /// cache key.
        /// </summary>
        PushChallengeAndSyncResult CheckPushChallengeAndSyncNew(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            bool? mrkUsedOffline, UserRealm realm, string username, string pushChallengeId, string offlineCacheKey,
            string offlineOtpsHashSalt, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey, bool isNewerThan2840, List<FidoCredential> offlineFido);
        /// <summary>
        /// Not a WCF operation; the FIDO client response arrives as a single string.
        /// </summary>
        AuthenticateAndSyncResult MakeAssertionAndSync(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps,
            bool? mrkUsedOffline, UserRealm realm, string username, string clientResponse,
            string offlineOtpsHashSalt, string callerName,
            string machineName, string componentTyp, bool generateSelfEnrollmentKey,
            List<FidoCredential> offlineFido);
        
        /// <summary>
        /// Returns PushChallengeAndSyncRes, a different type from the PushChallengeAndSyncResult
        /// returned by CheckPushChallengeAndSyncNew.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        PushChallengeAndSyncRes CheckPushChallengeAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps,
            UserRealm realm, string username, string pushChallengeId, string offlineCacheKey, string computername,
            string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent);        
    }
}
