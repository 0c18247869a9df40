/*
 * Declares the enums shared by the service DTOs: user profile warnings and their scopes,
 * two-factor methods, credentials, invitations, licensing, tokens, realms, LDAP servers and
 * integration kinds. TwoFactorAuthenticationTypes is the only one marked Flags. Enums marked
 * DataContract serialize only their EnumMember members.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using System.Runtime.Serialization;
using System;

namespace WELVALIA.Services.Interfaces.DTOs
{
	public enum UserProfileWarningType
	{
		PHONE_NUMBER_MISSING,
		WILL_TRANSITION,
		TRANSITIONING,
		WAITING_TO_SEND_APP,
		WAITING_TO_INITIALIZE,
		WAITING_TO_USE_APP,
		NOT_ASSIGNED,
		DISABLED_GLOBALLY,
		NOT_SUPPORTED,
		EMAIL_MISSING
	}

	public enum UserProfileWarningScope
	{
		SMS,
		SOFT_TOKENS,
		SOFT_TOKENS_PUSH,
		HARD_TOKENS,
		FIDO
	}

	/// <summary>
	/// Each member is one bit, so a user's methods can combine, e.g. Application | TextMessage |
	/// FIDO = 1 + 2 + 64 = 67. Test membership with HasFlag or a bitwise AND, not with equality.
	/// </summary>
	[Flags]
	public enum TwoFactorAuthenticationTypes
	{
		None = 0,
		Application = 1 << 0,
		TextMessage = 1 << 1,
		HardToken = 1 << 2,
		WhiteListed = 1 << 3,
		ApplicationPush = 1 << 4,
		MRKOnly = 1 << 5,
		FIDO = 1 << 6
	}

	public enum CustomizableFieldTypes
	{
		MobileNumber,
		Email,
		DisplayName
	}

	public enum CredentialsType { CustomerCredentials, WebAdminCredentials, ComponentCredentials }

	/// <summary>
	/// The values 1, 2 and 4 are separate bits and can be ORed, e.g. Authentication | Management =
	/// 3.
	/// </summary>
	public enum InvitationPermissions
	{
		Authentication = 1,
		Management = 2,
		Synchronization = 4
	}

	public enum MessageType
	{
		Provisioning = 1,
		SendingOTP = 2
	}

	/// <summary>
	/// The explicit values start at 1, so 0, the default, is not a named token type.
	/// </summary>
	[DataContract]
	public enum TokenTypes
	{
		[StringEnums.StringValue("HOTP"), EnumMember]
		HOTP = 1,
		[StringEnums.StringValue("TOTP"), EnumMember]
		TOTP = 2
	}

	public enum AuthenticationMode
	{
		CURRENT_COUNTER,
		EXACT_COUNTER,
		EXACT_COUNTER_ONE_OTP
	}

	public enum PushChallengeRes
	{
		NoChange, Authorized, Declined, DoNotAskAgain
	}

	public enum RealmSyncType
	{
		None, Disabled, Enabled
	}

	[DataContract]
	public enum LdapServerType
	{
		[EnumMember] Windows, [EnumMember] Samba, [EnumMember] Mac, [EnumMember] Custom
	}

	public enum LicenseStatus
	{
		NotActivated,
		Ok,
		Warning,
		ViolationFullFunctionality,
		ViolationLimitedFunctionality,
		Disabled,
		Deactivated
	}

	[DataContract]
	public enum RealmImportFileType
	{
		[EnumMember] csv, [EnumMember] ldf
	}

	/// <summary>
	/// The first three members of LicenseConstraint2 share names and values 0 to 2 with
	/// LicenseConstraint, so a cast between the two keeps the meaning. Feature = 3 exists only in
	/// LicenseConstraint2.
	/// </summary>
	public enum LicenseConstraint { ExpiryDate, Users, SmsCredits }
	public enum LicenseConstraint2 { ExpiryDate, Users, SmsCredits, Feature }

	public enum ProductVersionStatus { Unknown, Ok, OutOfDate }

	public enum IntegrationType
	{
		[StringEnums.StringValue("none")]
		None,
		[StringEnums.StringValue("on-prem")]
		OnPrem,
		[StringEnums.StringValue("cloud")]
		Cloud
	}
}
