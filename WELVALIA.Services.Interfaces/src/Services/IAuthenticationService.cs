/*
 * Declares the authentication service. RADIUS authentication and account name lookups by SID or
 * SMTP address are WCF operations that may return a WelvaliaFault. The other members have no
 * OperationContract: two-factor start and completion, self-enrollment, FIDO registration and
 * assertion, provisioning, enabling and disabling each method, and user management. WCF leaves
 * those out of the contract, so only code holding an implementation directly can call them. Most
 * members address a user by realm plus username, and the batch variants take lists of
 * UsernameWithRealm.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using WELVALIA.Services.Interfaces.Exceptions;
using System.Collections.Generic;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.Services
{
	/// <summary>
	/// There is no WebInvoke here, so the three operations follow the binding of the hosting
	/// endpoint rather than fixed REST routes.
	/// </summary>
	[ServiceContract]
	public interface IAuthenticationService : IRetryableService
	{
		[OperationContract, FaultContract(typeof(WelvaliaFault))]
		DTOs.AuthResult AuthenticateRadius(DTOs.RadiusAuthParameters ap);

		[OperationContract, FaultContract(typeof(WelvaliaFault))]
		string GetSamAccountNameBySid(string domain, string sidString);

		[OperationContract, FaultContract(typeof(WelvaliaFault))]
		string GetSamAccountNameByPrimarySmtpAddress(string domain, string smtpAddress);

		/// <summary>
		/// This method takes the auto-registration variant of the realm, unlike most members here,
		/// which take DTOs.UserRealm.
		/// </summary>
		ApiDTOs.StartTwoFactorResult StartTwoFactorAuthentication(DTOs.CoreAuthParameters ap, DTOs.UserRealm_WithAutoRegParams realm, bool sendSms, bool sendPush, string componentType, bool skipAuthenticationTypeSpecificErrors, bool confirmingEnrollment);

		DTOs.AuthResult AuthenticateOwa(DTOs.CoreAuthParameters ap, bool generateSelfEnrollmentKey);

		/// <summary>
		/// Soft and hard tokens each receive their own mode-and-counter value, so the two token
		/// kinds are passed separately.
		/// </summary>
		DTOs.AuthResult AuthenticateExact(DTOs.CoreAuthParameters ap, DTOs.AuthenticationModeAndCounter soft, DTOs.AuthenticationModeAndCounter hard, bool generateSelfEnrollmentKey);

		DTOs.AuthResult AuthenticatePushChallenge(DTOs.CoreAuthParameters ap, string pushChallengeId, bool generateSelfEnrollmentKey);

		ApiDTOs.SelfEnrollment_Result SelfEnroll(DTOs.UserRealm realm, string username, string selfEnrollmentKey, ApiDTOs.SelfEnrollment_UserInput userInput, string qrImageFormat, bool? qrOneBitPixel, int? qrSize, string componentType, string computerKey);

		/// <summary>
		/// The options here and the attestation response in MakeCredential are plain strings, so
		/// their format is set by the implementation, not by this interface.
		/// </summary>
		string MakeCredentialOptions(DTOs.UserRealm realm, string username, string displayName, string componentType, string computerKey);

		void MakeCredential(DTOs.UserRealm realm, string username, string attestationResponse);

		DTOs.AuthResult MakeAssertion(DTOs.CoreAuthParameters ap, string clientResponse, bool generateSelfEnrollmentKey, List<Fido.FidoCredential> offlineFido);

		DTOs.UserProfile GetUserProfile(DTOs.UserRealm realm, string username);

		ApiDTOs.AuthenticationTypes GetAuthenticationTypes(DTOs.UserRealm realm, string username);

		string Provision(DTOs.UserRealm realm, string userName);

		/// <summary>
		/// The QR options are nullable; passing null leaves that image setting to the
		/// implementation.
		/// </summary>
		ApiDTOs.ProvisioningLinkQR ProvisionWithQR(DTOs.UserRealm realm, string username, string qrImageFormat, bool? qrOneBitPixel, int? qrSize);

		void EnableSmsOtps(DTOs.UserRealm realm, string username);

		void DisableSmsOtps(DTOs.UserRealm realm, string username);

		void EnableSoftTokens(DTOs.UserRealm realm, string username);

		void DisableSoftTokens(DTOs.UserRealm realm, string username);

		void EnableSoftTokensPush(DTOs.UserRealm realm, string username);

		void DisableSoftTokensPush(DTOs.UserRealm realm, string username);

		void EnableHardTokens(DTOs.UserRealm realm, string username);

		void DisableHardTokens(DTOs.UserRealm realm, string username);

		void EnableFIDO(DTOs.UserRealm realm, string username);

		void DisableFIDO(DTOs.UserRealm realm, string username);

		/// <summary>
		/// Both Deprovision overloads lie outside the WCF contract, so sharing a name does not
		/// break WCF's requirement that operation names be unique.
		/// </summary>
		void Deprovision(DTOs.UserRealm realm, string username);

		void Deprovision(List<ApiDTOs.UsernameWithRealm> users);

		void SetUserProfileParams(DTOs.UserRealm realm, string username, ApiDTOs.ProfileParams profileParams);

		void UnlockUser(DTOs.UserRealm realm, string username);

		void UnlockUsers(List<ApiDTOs.UsernameWithRealm> users);

		int GetUsersCount(DTOs.UserRealm realm);

		List<DTOs.UserProfile> GetUserList(DTOs.UserRealm realm, string categoryFilter, string structurePath);

		void CreateUser(DTOs.UserRealm realm, string username, string phone, string email, string displayname, string distinguishedName);

		void DeleteUser(DTOs.UserRealm realm, string username);

		void DeleteUsers(List<ApiDTOs.UsernameWithRealm> usersWithRealm);

		void AutoRegisterUser(DTOs.UserRealm_WithAutoRegParams realm, string username);

		/// <summary>
		/// listsLimit is nullable; passing null leaves any list size limit to the implementation.
		/// </summary>
		ApiDTOs.UserStatistics GetUserStatistics(int? listsLimit);
	}
}
