/*
 * Declares the audit event, audit reason and 2FA type codes, each tagged with a StringValue text,
 * plus the contracts for core configuration, the provisioning service and user storage.
 * StringEnums.GetStringValue reads that text. JsonStringEnumConverter writes an enum as that text,
 * and when reading it returns the first member in Enum.GetValues order whose text matches exactly.
 * Changing a text therefore makes JSON written earlier fail to read, with a
 * JsonSerializationException. Giving two members of one enum the same text would make reading
 * return only the first of them.
 */
namespace WELVALIA.Core
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using WELVALIA.Services.Interfaces.StringEnums;
	using WELVALIA.Services.Interfaces;
	using WELVALIA.Services.Interfaces.DTOs;
	using Utilities;
	using WELVALIA.Utilities.Realms;
	using Users;
	using WELVALIA.Utilities.Collections;

	/// <summary>
	/// Audit event codes. The numbers are set explicitly and have gaps, so keep existing values
	/// unchanged and give new members new numbers. The StringValue text is what shows in the audit
	/// log.
	/// </summary>
	public enum AuditEvent
	{
		/// <summary>
		/// AuditEvent starts at 1 and has no member for 0, so an unset AuditEvent field holds a
		/// value that names no member, unlike AuditReason, whose 0 is NoReason.
		/// </summary>
		[StringValue("enable SMS OTPs")]
		EnableSmsOtps = 1,

		[StringValue("disable SMS OTPs")]
		DisableSmsOtps = 2,

		[StringValue("provision user")]
		ProvisionUser = 3,

		[StringValue("enable soft tokens")]
		EnableSoftTokens = 4,

		[StringValue("disable soft tokens")]
		DisableSoftTokens = 5,

		/// <summary>
		/// The member is UserAuthentication but the text is "user login". WebConsoleLogin (64) and
		/// ApiAuthentication (63) are separate codes with their own text.
		/// </summary>
		[StringValue("user login")]
		UserAuthentication = 6,

		[StringValue("unlock user")]
		UnlockUser = 7,

		/// <summary>
		/// Members named License… carry text that says "subscription", so searching the audit log
		/// for the member name will not find these entries.
		/// </summary>
		[StringValue("subscription activation")]
		LicenseActivated = 9,

		[StringValue("subscription deactivation")]
		LicenseDeActivated = 10,

		[StringValue("endpoint authorization")]
		EndpointAuthorization = 11,

		[StringValue("user account has been locked")]
		UserAccountHasBeenLocked = 12,

		[StringValue("sent SMS OTP to user")]
		SendSmsOtp = 13,

		[StringValue("enable hard tokens")]
		EnableHardTokens = 17,

		[StringValue("disable hard tokens")]
		DisableHardTokens = 18,

		[StringValue("assign hard token")]
		AssignHardToken = 19,

		[StringValue("revoke hard token")]
		RevokeHardToken = 20,

		[StringValue("resynchronize hard token")]
		ResynchronizeHardToken = 21,

		[StringValue("show mrk")]
		ShowMRK = 24,

		[StringValue("delete user")]
		DeleteUser = 26,

		[StringValue("create user")]
		CreateUser = 27,

		[StringValue("subscription activation start")]
		LicenseActivationStart = 30,

		[StringValue("invitation created")]
		InvitationCreated = 31,

		[StringValue("set core setting")]
		SetCoreSetting = 32,

		[StringValue("set component setting")]
		SetComponentSetting = 33,

		[StringValue("set component type setting")]
		SetComponentTypeSettings = 34,

		[StringValue("unregister component")]
		UnregisterComponent = 35,

		[StringValue("create credentials")]
		CreateCredentials = 36,

		[StringValue("update credentials")]
		UpdateCredentials = 37,

		[StringValue("delete credentials")]
		DeleteCredentials = 38,

		[StringValue("set web console password")]
		SetWebConsolePassword = 39,

		[StringValue("create radius client")]
		CreateRadiusClient = 40,

		[StringValue("delete radius client")]
		DeleteRadiusClient = 41,

		[StringValue("update radius client")]
		UpdateRadiusClient = 42,

		[StringValue("create realm")]
		CreateRealm = 43,

		[StringValue("delete realm")]
		DeleteRealm = 44,
		
		[StringValue("delete empty realm")]
		DeleteEmptyRealm = 45,

		[StringValue("import users")]
		RealmImportUsers = 46,

		[StringValue("create synchronized realm")]
		CreateSyncRealm = 47,

		[StringValue("update synchronized realm")]
		UpdateSyncRealm = 48,

		[StringValue("delete hard token")]
		DeleteHardToken = 49,

		[StringValue("import hard tokens")]
		ImportHardTokens = 50,

		[StringValue("user profile settings")]
		SetUserProfileSettings = 51,

		[StringValue("invitation revoked")]
		InvitationRevoked = 52,
		
		[StringValue("auto register user")]
		AutoRegisterUser = 53,
		
		/// <summary>
		/// The text is spelled as written. Changing it would change what existing audit entries
		/// show.
		/// </summary>
		[StringValue("invalidate user chache")]
		InvalidateUserCache = 54,
		
		[StringValue("send user feedback")]
		SendUserFeedback = 55,

		[StringValue("deprovision")]
		Deprovision = 56,

		[StringValue("subscription upgrade")]
		LicenseUpgraded = 57,

		[StringValue("prepare self-enrollment")]
		PrepareSelfEnrollment = 58,

		[StringValue("register component")]
		RegisterComponent = 59,

		[StringValue("server startup")]
		AuthenticationServerStartup = 60,

		[StringValue("server shutdown")]
		AuthenticationServerShutdown = 61,

		[StringValue("component startup")]
		ComponentStartup = 62,

		[StringValue("API authentication")]
		ApiAuthentication = 63,

		[StringValue("web console login")]
		WebConsoleLogin = 64,

		[StringValue("apply self-enrollment")]
		ApplySelfEnrollment = 65,

		/// <summary>
		/// Counterpart of CreateUser (27). The two are separate codes rather than one code with a
		/// flag, so the audit text alone tells them apart; the same pairing holds for 46/67 and
		/// 53/68.
		/// </summary>
		[StringValue("create user (no default 2FA)")]
		CreateUserWithout2FA = 66,

		[StringValue("import users (no default 2FA)")]
		RealmImportUsersWithout2FA = 67,

		[StringValue("auto register user (no default 2FA)")]
		AutoRegisterUserWithout2FA = 68,

		[StringValue("enable FIDO")]
		EnableFIDO = 69,

		[StringValue("disable FIDO")]
		DisableFIDO = 70,

		[StringValue("schedule job")]
		ScheduleJob = 71,

		[StringValue("unauthorized JWT used")]
		UnauthorizedJWTUsed = 72,
		
		[StringValue("create IdP connector configuration")]
		CreateIdentityProviderConfiguration = 73,

		[StringValue("delete IdP connector configuration")]
		DeleteIdentityProviderConfiguration = 74,

		/// <summary>
		/// This last member has no trailing comma, so one must be added before another member is
		/// appended.
		/// </summary>
		[StringValue("update IdP connector configuration")]
		UpdateIdentityProviderConfiguration = 75
	}
	
	/// <summary>
	/// Reason codes attached to audit entries. NoReason is 0, which is the default for an unset
	/// field. Numbers 6 and 8 are not used.
	/// </summary>
	public enum AuditReason
	{
		[StringValue("no reason was specified")]
		NoReason = 0,

		[StringValue("SMS OTP has been sent to user")]
		SmsOtpSent = 1,

		[StringValue("the users static password was evaluated by Active Directory")]
		StaticPasswordAuthenticatedByAd = 2,

		[StringValue("the user's Active Directory account is locked")]
		AdAccountLocked = 3,

		/// <summary>
		/// Pairs with AdAccountLocked (3): that code covers the directory account, and this one
		/// covers the product's own account lock.
		/// </summary>
		[StringValue("SOLVEREN Secure Authentication account is locked")]
		AlrilixAccountLocked = 4,

		[StringValue("group membership requirement for RADIUS authentication was not met")]
		RadiusGroupRequirementNotMet = 5,

		[StringValue("users without 2FA enabled may not log in")]
		AlrilixPassthroughProhibited = 7,

		[StringValue("incorrect VPN client configuration (compound authentication is only compatible with PAP, not MS-CHAPv2)")]
		BadCompoundConfig = 9,

		[StringValue("SMS OTP requested, but not allowed for this RADIUS client")]
		SmsOtpRequestsNotAllowed = 10,

		[StringValue("Requested SMS OTP has been sent to user")]
		RequestedSmsOtpSent = 11,

		[StringValue("SMS OTP requested, but the user is not enabled for SMS OTPs")]
		SmsOtpRequestDenied = 12,

		/// <summary>
		/// This reason and the next record logins accepted without a password. The text states
		/// which skip rule applied: a user without 2FA, or a whitelisted user.
		/// </summary>
		[StringValue("Accepted not provided Active Directory password because skipping first factor validation for non 2FA user")]
		PasswordAuthenticationByAdSkipped = 13,

		[StringValue("Accepted not provided password because the user is whitelisted and skipping first factor validation")]
		AcceptedWithNoPassword = 14,

		[StringValue("Second factor needed")]
		SecondFactorNeeded = 15,

		/// <summary>
		/// From here on the texts begin with a capital letter, unlike most earlier ones, so
		/// case-sensitive matching on audit text must follow each member's own spelling.
		/// </summary>
		[StringValue("Invalid Radius Pairing Key")]
		InvalidRadiusPairingKey = 16,

		[StringValue("Invalid Radius Configuration")]
		InvalidRadiusConfiguration = 17,

		[StringValue("Whitelisted")]
		Whitelisted = 18,

		[StringValue("User without 2FA")]
		UserWithout2FA = 19,

		[StringValue("User with 2FA")]
		UserWith2FA = 20,

		[StringValue("Subscription overused")]
		LicenseOverused = 21,

		[StringValue("User Not Found")]
		UserNotFound = 22,

		/// <summary>
		/// The trailing comma after the last member is legal C#, so a new member can be appended
		/// here without touching this line.
		/// </summary>
		[StringValue("FUP limit reached")]
		FupLimitReached = 23,

	}
	
	/// <summary>
	/// 2FA type names used in audit data. Otp and Push are both soft token kinds.
	/// </summary>
	public enum Audit2FaTypes
	{
		/// <summary>
		/// Mrk is 0, so an Audit2FaTypes field that is never set reads as "mrk".
		/// </summary>
		[StringValue("mrk")]
		Mrk = 0,

		[StringValue("sms")]
		Sms = 1,

		[StringValue("soft_tokens_otp")]
		Otp = 2,

		[StringValue("soft_tokens_push")]
		Push = 3,

		[StringValue("hard_tokens")]
		HardTokens = 4,

		[StringValue("fido")]
		Fido = 5

	}

	/// <summary>
	/// Reads the core configuration.
	/// </summary>
	public interface ICoreConfigurationProvider
	{
		IntegrationMode GetIntegrationMode();
		string GetDatabaseType();
	}

	/// <summary>
	/// Operations sent to the provisioning service. The return and parameter types come from the
	/// Thrift API.
	/// </summary>
	public interface IProvisioningServiceApi
	{
		String Provision(String phoneNumber, String name, String email, String tokenData);
		/// <summary>
		/// MessageSender calls this only in its vendor SMS delivery mode, after its offline license
		/// check, and with a number already passed through its phone number fixer. SendMessage
		/// itself does not reject a null result from that fixer.
		/// </summary>
		String SendSms(String phoneNumber, String message);
		void SendServerStatistics(string installationId, System.Collections.Generic.List<WELVALIA.Core.Thrift.Api.ServerStatistic> stats);
		void SendFeedback(String text, String email);
		Thrift.Api.ServerIdentity Activate(String licenseIdentityJson);
		bool ReActivate(String licenseIdentityJson);
		bool Deactivate();
		String Upgrade();
		void SendServerInfo();
		bool Ping();
	}

	/// <summary>
	/// User storage. Lookups return an Option instead of null when the user does not exist.
	/// </summary>
	public interface IUserStorage
  {
    Option<WELVALIAUser> GetUser(RealmKey realm, string username);
    Option<WELVALIAUser> GetUserByGuid(String userGuid);
    /// <summary>
    /// When canCreateUser is false, saving is meant only for users that already exist.
    /// </summary>
    void SaveUser(WELVALIAUser user, bool canCreateUser = false);
    /// <summary>
    /// Keyed by realm and username like GetUser, so a user changed through another path can be
    /// dropped from the cache by those two values.
    /// </summary>
    void InvalidateCached(RealmKey realm, String username);
    /// <summary>
    /// With a null realm, action runs over users across realms. structurePath can narrow the set
    /// further.
    /// </summary>
    void WithUsers(bool tryOptimizeOutUnused, Action<WELVALIAUser> action, RealmKey realmOrNull = null, string structurePath = null);
    /// <summary>
    /// Unlike WithUsers, this takes no realm, so the list is not narrowed to one realm by any
    /// parameter.
    /// </summary>
    List<SimpleUser> GetSimpleUserList(bool orderByGuid);
    void Shutdown();
    int CountUsers(RealmKey realm);
    /// <summary>
    /// All nine parameters after realm are strings, so the compiler cannot catch swapped arguments.
    /// Phone, email and display name each come first as a value and later as their sync
    /// counterparts, in the same order.
    /// </summary>
    void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname);
    /// <summary>
    /// Same as the overload above, with explicit enabled credentials added.
    /// </summary>
    void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname,
      WELVALIA.Core.Users.Security.EnabledCredentials enabledCredentials);
    void DeleteUser(RealmKey realm, string username);
    /// <summary>
    /// Takes a realm like CountUsers and DeleteUser. Callers can check this before acting on a
    /// realm's users through this storage.
    /// </summary>
    bool OwnsUsers(RealmKey realm);
  }

}
