/*
 * Declares the core authentication service. Only AuthenticateRadius and the two account-name
 * lookups carry OperationContract, so only they are reachable over WCF, each with WelvaliaFault as
 * its fault. Every other member is a plain interface method for in-process callers. Those methods
 * cover starting and completing two-factor authentication, self-enrollment, per-user enabling and
 * disabling of each method, provisioning, unlocking, and user listing and maintenance. Most of
 * them take a UserRealm plus a username, and several come in single and batch forms.
 */
using System.Collections.Generic;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Fido;

namespace WELVALIA.Services.Interfaces.Services
{
    [ServiceContract]
    public interface IAuthenticationService : IRetryableService
    {
        /// <summary>
        /// The only member taking a RADIUS parameter object; the other authentication calls take
        /// CoreAuthParameters.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        AuthResult AuthenticateRadius(RadiusAuthParameters ap);

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        string GetSamAccountNameBySid(string domain, string sidString);

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        string GetSamAccountNameByPrimarySmtpAddress(string domain, string smtpAddress);

        /// <summary>
        /// Takes the realm with auto-registration parameters, unlike most members, which take a
        /// plain UserRealm; the five bool flags are passed straight to the implementation.
        /// </summary>
        StartTwoFactorResult StartTwoFactorAuthentication(CoreAuthParameters ap, UserRealm_WithAutoRegParams realm, bool sendSms, bool sendPush, string componentType, bool skipAuthenticationTypeSpecificErrors, bool confirmingEnrollment);

        AuthResult AuthenticateOwa(CoreAuthParameters ap, bool generateSelfEnrollmentKey);

        /// <summary>
        /// Takes a separate mode and counter for soft and hard tokens, so each token kind can be
        /// given its own AuthenticationMode.
        /// </summary>
        AuthResult AuthenticateExact(CoreAuthParameters ap, AuthenticationModeAndCounter soft, AuthenticationModeAndCounter hard, bool generateSelfEnrollmentKey);

        AuthResult AuthenticatePushChallenge(CoreAuthParameters ap, string pushChallengeId, bool generateSelfEnrollmentKey);

        /// <summary>
        /// qrOneBitPixel and qrSize are nullable and may be omitted as null; ProvisionWithQR
        /// follows the same pattern.
        /// </summary>
        SelfEnrollment_Result SelfEnroll(UserRealm realm, string username, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string qrImageFormat, bool? qrOneBitPixel, int? qrSize, string componentType, string computerKey);

        string MakeCredentialOptions(UserRealm realm, string username, string displayName, string componentType, string computerKey);

        void MakeCredential(UserRealm realm, string username, string attestationResponse);

        AuthResult MakeAssertion(CoreAuthParameters ap, string clientResponse, bool generateSelfEnrollmentKey, List<Fido.FidoCredential> offlineFido);

        UserProfile GetUserProfile(UserRealm realm, string username);

        AuthenticationTypes GetAuthenticationTypes(UserRealm realm, string username);


        string Provision(UserRealm realm, string userName);
        ProvisioningLinkQR ProvisionWithQR(UserRealm realm, string username, string qrImageFormat, bool? qrOneBitPixel, int? qrSize);

        /// <summary>
        /// Each method kind has its own Enable and Disable pair per user: SMS, soft tokens, soft
        /// token push, hard tokens and FIDO.
        /// </summary>
        void EnableSmsOtps(UserRealm realm, string username);
        void DisableSmsOtps(UserRealm realm, string username);

        void EnableSoftTokens(UserRealm realm, string username);
        void DisableSoftTokens(UserRealm realm, string username);
        void EnableSoftTokensPush(UserRealm realm, string username);
        void DisableSoftTokensPush(UserRealm realm, string username);

        void EnableHardTokens(UserRealm realm, string username);
        void DisableHardTokens(UserRealm realm, string username);

        void EnableFIDO(UserRealm realm, string username);
        void DisableFIDO(UserRealm realm, string username);

        /// <summary>
        /// The first overload handles one user by realm and name. The second handles a batch of
        /// UsernameWithRealm entries, each carrying its own realm; UnlockUsers and DeleteUsers use
        /// the same batch shape.
        /// </summary>
        void Deprovision(UserRealm realm, string username);
        void Deprovision(List<UsernameWithRealm> users);

        void SetUserProfileParams(UserRealm realm, string username, ProfileParams profileParams);

        void UnlockUser(UserRealm realm, string username);
        void UnlockUsers(List<UsernameWithRealm> users);

        int GetUsersCount(UserRealm realm);
        List<UserProfile> GetUserList(UserRealm realm, string categoryFilter, string structurePath);
        void CreateUser(UserRealm realm, string username, string phone, string email, string displayname, string distinguishedName);
        void DeleteUser(UserRealm realm, string username);
        void DeleteUsers(List<UsernameWithRealm> usersWithRealm);
        void AutoRegisterUser(UserRealm_WithAutoRegParams realm, string username);

        /// <summary>
        /// listsLimit is nullable, so callers may omit it; GetComponentStatistics takes the same
        /// parameter.
        /// </summary>
        UserStatistics GetUserStatistics(int? listsLimit);
    }
}
