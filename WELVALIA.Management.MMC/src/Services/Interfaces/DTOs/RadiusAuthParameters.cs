/*
 * Holds the input for one RADIUS authentication request: credentials and realm, plaintext or
 * MS-CHAPv2 protocol data, switches for which second factors are allowed, and options for a
 * two-step challenge flow. ToCoreAuthParameters copies part of this into a CoreAuthParameters for
 * the core authentication path. Some members travel under older wire names or are hidden from
 * Swagger. ComputerKey and ComputerName are not data members at all, so they exist only in
 * process.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using WELVALIA.Services.Interfaces.ApiDTOs;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class RadiusAuthParameters
	{
		/// <summary>
		/// This is the only declared constructor, so code must supply the realm, username and
		/// password. DataContract deserialization does not call constructors, so a deserialized
		/// instance gets these three values from the payload instead.
		/// </summary>
		public RadiusAuthParameters(UserRealm_WithAutoRegParams realm, string username, string password)
		{
			this.Realm = realm;
			this.Username = username;
			this.Password = password;
		}

		[DataMember]
		public string Username { get; set; }

		[DataMember]
		[Description("Password input. Can be e.g. OTP, password+OTP or empty.")]
		public string Password { get; set; }

		[DataMember]
		[Description("User's realm. In AD mode, send null to authentication methods to use the default domain.")]
		public UserRealm_WithAutoRegParams Realm { get; set; }

		[DataMember]
		[Description("Possible values: 0 - Plaintext, 1 - MS-CHAPv2.")]
		public AuthProtocolType ProtocolType { get; set; }

		[DataMember]
		[Description("Instead of mobile OTP, Password must contain password+OTP (so, include first factor, too). If false, the component has to validate the first factor.")]
		public bool EnforceMobileCompound { get; set; }

		[DataMember]
		[Description("Instead of hard token OTP, Password must contain password+OTP (so, include first factor, too). If false, the component has to validate the first factor.")]
		public bool EnforceHardTokenCompound { get; set; }

		[DataMember]
		[Description("Only for MS-CHAPv2.")]
		public byte[] Challenge { get; set; }

		[DataMember]
		[Description("Only for MS-CHAPv2.")]
		public byte[] MsChapV2Response { get; set; }

		/// <summary>
		/// Serialized under the wire name "Domain", so payloads keep that key while the property is
		/// called DomainOld. MrkComponentOld below works the same way with the name "MrkComponent".
		/// </summary>
		[DataMember(Name = "Domain")]
		[SwaggerWcfHidden]
		public string DomainOld { get; set; }

		[DataMember]
		public bool SoftTokenOtpAllowed { get; set; }

		[DataMember]
		public bool SoftTokenPushAllowed { get; set; }

		[DataMember]
		public bool SmsOtpAllowed { get; set; }

		[DataMember]
		[Description("Allow the user to enter \"sms\" as a password to obtain SMS. If true, the component has to validate the first factor.")]
		public bool RequestSmsOtpAllowed { get; set; }

		[DataMember]
		public bool HardTokenOtpAllowed { get; set; }

		[DataMember]
		[Description("Allow logging in for users without 2FA.")]
		public bool Non2FactorAllowed { get; set; }

		[DataMember]
		[Description("If specified, only users from this Active Directory group will be allowed.")]
		public string AllowedVpnGroup { get; set; }

		[DataMember]
		[Description("User's IP address (if can be obtained). Used for whitelisting.")]
		public string UserIP { get; set; }

		[DataMember]
		[Description("Set this to true if the component validates first factor (so, ALRILIX does not have to validate it).")]
		public bool SkipFirstFactorValidation { get; set; }

		/// <summary>
		/// This is a separate data member from SkipFirstFactorValidation, and nothing in this class
		/// reconciles the two. A null value means the key was missing or null in the payload.
		/// </summary>
		[DataMember]
		[SwaggerWcfHidden]
		public bool? SkipFistFactorValidation { get; set; }

		[DataMember]
		[Description("Use two step authentication. First step will validate first factor. Second step will validate second factor. For second step, specify correct CurrentRadiusChallengeRequestsPairingKey obtained from first step.")]
		public bool UseRadiusChallenge { get; set; }

		/// <summary>
		/// Links the two requests of a UseRadiusChallenge flow. The first call's result supplies
		/// the value that the second call sends back here.
		/// </summary>
		[DataMember]
		[Description("If UseRadiusChallenge. Specify this for second step. Obtained from result of first step.")]
		public string CurrentRadiusChallengeRequestsPairingKey { get; set; }

		/// <summary>
		/// Not marked DataMember, so it is never serialized or read from a payload. Code must set
		/// it before calling ToCoreAuthParameters, which passes it on. ComputerName below behaves
		/// the same way.
		/// </summary>
		public string ComputerKey { get; set; }

		public string ComputerName { get; set; }

		[DataMember(Name = "MrkComponent")]
		[SwaggerWcfHidden]
		public MrkComponent? MrkComponentOld { get; set; }

		[DataMember]
		[Description("Type of the authentication component. For custom components, use \"custom\".")]
		public string ComponentType { get; set; }

		[DataMember]
		[SwaggerWcfHidden]
        public string RadiusCallerName { get; set; }

		[DataMember]
		[SwaggerWcfHidden]
        public string RadiusMachineName { get; set; }

		[DataMember]
		[Description("Value of the NAS-Identifier RADIUS attribute. Can change ALRILIX RADIUS behavior. Currently, these special values are recognized: challenge_always - always send Radius-Challenge (for user to be able to enter MRK), challenge_if_possible (default) - only send Radius-Challenge if some authentication type requiring it is possible, challenge_if_needed - only send Radius-Challenge if needed for successful authentication, challenge_never - never send Access-Challenge (for clients which cannot present additional prompt).")]
		public string ClientIdentifier { get; set; }

		/// <summary>
		/// Builds a CoreAuthParameters by passing realm, username and password to its constructor,
		/// then sets eleven more properties of the same names. Members such as
		/// EnforceMobileCompound, EnforceHardTokenCompound, RequestSmsOtpAllowed,
		/// Non2FactorAllowed, AllowedVpnGroup, SkipFirstFactorValidation, UseRadiusChallenge,
		/// ClientIdentifier and the older-named members are not passed on. A caller that needs them
		/// must read them from this object.
		/// </summary>
		public CoreAuthParameters ToCoreAuthParameters()
		{
			return new CoreAuthParameters(
				Realm,
				Username,
				Password)
			{
				ProtocolType = ProtocolType,
				Challenge = Challenge,
				MsChapV2Response = MsChapV2Response,
				SoftTokenOtpAllowed = SoftTokenOtpAllowed,
				SoftTokenPushAllowed = SoftTokenPushAllowed,
				SmsOtpAllowed = SmsOtpAllowed,
				HardTokenOtpAllowed = HardTokenOtpAllowed,
				UserIP = UserIP,
				ComputerKey = ComputerKey,
				ComputerName = ComputerName,
				ComponentType = ComponentType
			};
		}
	}
}
