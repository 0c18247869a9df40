using System;
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.StringEnums;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Each concrete subtype must be listed as a KnownType, or WCF cannot serialize or deserialize
	/// it through this base type.
	/// </summary>
	[DataContract()]
	[KnownType(typeof(HOTPHardToken))]
	[KnownType(typeof(TOTPHardToken))]
	public abstract class HardToken
	{
		/// <summary>
		/// Uniquely identifies the hard token.
		/// </summary>
		[DataMember()]
		[Description("Uniquely identifies the hard token.")]
		public string SerialNumber { get; set; }

		/// <summary>
		/// Possible values: 1 - HOTP, 2 - TOTP.
		/// </summary>
        [DataMember()]
        [Description("Possible values: 1 - HOTP, 2 - TOTP.")]
		public TokenTypes HardTokenType {
			get;
			set;
		}

		/// <summary>
		/// Type name as string.
		/// </summary>
        [DataMember()]
		[Description("Type name as string.")]
		public string HardTokenTypeString {
			// The string form is derived from the enum, so the two always describe the same type.
			get {
				return HardTokenType.ToString();
			}
			// Setting the string overwrites HardTokenType, so whichever member is deserialized
			// last decides the type.
			set {
                HardTokenType = StringEnums.StringEnums.GetEnumFromStringValue<TokenTypes>(value);
			}
		}

		/// <summary>
		/// If assigned, contains GUID of the current owner.
		/// </summary>
        [DataMember()]
		[Description("If assigned, contains GUID of the current owner.")]
		public string AssignedUserGuid { get; set; }

		/// <summary>
		/// If assigned, contains name of the current owner together with realm.
		/// </summary>
        [DataMember()]
		[Description("If assigned, contains name of the current owner together with realm.")]
		public string AssignedUserName { get; set; }

		/// <summary>
		/// If assigned, contains name of the current owner.
		/// </summary>
        [DataMember()]
		[Description("If assigned, contains name of the current owner.")]
		public string AssignedUser_Name { get; set; }

		/// <summary>
		/// If assigned, contains realm of the current owner.
		/// </summary>
        [DataMember()]
		[Description("If assigned, contains realm of the current owner.")]
		public UserRealm_WithInfo AssignedUser_Realm { get; set; }

		/// <summary>
		/// Hard token manufacturer.
		/// </summary>
        [DataMember()]
		[Description("Hard token manufacturer.")]
		public string Manufacturer { get; set; }

		/// <summary>
		/// Hard token issuer.
		/// </summary>
        [DataMember()]
		[Description("Hard token issuer.")]
		public string Issuer { get; set; }

		/// <summary>
		/// Validity start date.
		/// </summary>
        [DataMember()]
		[Description("Validity start date.")]
		public DateTime StartDate { get; set; }

		/// <summary>
		/// Validity end date.
		/// </summary>
        [DataMember()]
		[Description("Validity end date.")]
		public DateTime ExpiryDate { get; set; }
	}
}
