/*
 * Holds the enums and integer constant sets used by the API DTOs: delivery, phone number status,
 * realm and identity provider modes, RADIUS attribute sources and value types, offline OTP
 * handling and SMTP security.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.StringEnums;
using System.Runtime.Serialization;
using System;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
	public enum DeliveryType { BySolverenServers, ByCustomApp, ByEmail }

	public enum PhoneNumberStatus { Invalid, Unrecognized, Valid }

	public enum RealmMode
	{
		CURRENT_DOMAIN,
		CURRENT_DOMAIN_WITH_TRUSTED,
		SELECTED_REALM
	}

	/// <summary>
	/// Because the enum carries DataContract, only members marked EnumMember are serialized; both
	/// members here are marked.
	/// </summary>
	[DataContract]
	public enum IdentityProviderRealmMode
	{
		[EnumMember]
		AUTO_GENERATED,
		[EnumMember]
		SELECTED_REALM
	}

	/// <summary>
	/// These are plain int constants rather than an enum, so fields holding them are ints and can
	/// accept numbers other than 0 and 1. Const values are copied into calling code at compile
	/// time.
	/// </summary>
	public static class IdentityProviderConfigurationTypes
	{
		public const int FromMetadata = 0;
		public const int Manual = 1;
	}

	public enum RealmNameMode
	{
		AUTOMATIC,
		AD
	}

	public static class RadiusAttributeSources
	{
		public const int Constant = 0;
		public const int FromAD = 1;
	}

	public enum RadiusAttributeTypes
	{
		ClientIP = 0,
	}

	public static class RadiusAttributeValueTypes
	{
		public const int String = 0;
		public const int Integer = 1;
		public const int Bytes = 2;
		public const int Ipv4addr = 3;
		public const int Ipv6prefix = 4;
		public const int Ifid = 5;
		public const int NameFromDistinguishedName = 6;
	}

	/// <summary>
	/// The StringValue texts are display-style strings with spaces, and they differ from the member
	/// names.
	/// </summary>
	public enum OfflineOTPMode
	{
		[StringValue("Cache")]
		Cache,
		[StringValue("Allow Access")]
		AllowAccess,
		[StringValue("Deny Access")]
		DenyAccess
	}

	public enum SmtpSecurity
	{
		None,
		Auto,
		SslOnConnect,
		StartTls,
		StartTlsWhenAvailable
	}
}
