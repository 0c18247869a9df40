using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Global switches the console reads to decide which user profile fields and token options
	/// apply.
	/// </summary>
	[DataContract()]
    public class UserProfilesGlobalInfo
	{
		/// <summary>
		/// If phone numbers are needed to deliver provisioning messages (which is usually the case, unless custom
		/// delivery without using of phone number is configured).
		/// </summary>
        [DataMember()]
		[Description("If phone numbers are needed to deliver provisioning messages (which is usually the case, unless custom delivery without using of phone number is configured).")]
		public bool PhoneNumberNeededForProvisioning { get; set; }

		/// <summary>
		/// If phone numbers are needed to deliver OTP SMS (which is usually the case, unless custom
		/// delivery without using of phone number is configured).
		/// </summary>
        [DataMember()]
		[Description("If phone numbers are needed to deliver OTP SMS (which is usually the case, unless custom delivery without using of phone number is configured).")]
		public bool PhoneNumberNeededForSmsDelivery { get; set; }

		/// <summary>
		/// If emails are needed to deliver provisioning messages.
		/// </summary>
        [DataMember()]
		[Description("If emails are needed to deliver provisioning messages.")]
		public bool EmailNeededForProvisioning { get; set; }

		/// <summary>
		/// If emails are needed to deliver OTP.
		/// </summary>
        [DataMember()]
        [Description("If emails are needed to deliver OTP.")]
		public bool EmailNeededForSmsDelivery { get; set; }

		/// <summary>
		/// If logging in using hard tokens is globally enabled.
		/// </summary>
        [DataMember()]
		[Description("If logging in using hard tokens is globally enabled.")]
		public bool HardTokensEnabled { get; set; }

		/// <summary>
		/// If Authentication Server supports FIDO authentication.
		/// </summary>
        [DataMember()]
		[Description("If Authentication Server supports FIDO authentication.")]
		public bool FIDOAvailable { get; set; }

		/// <summary>
		/// If self-enrollment is enabled.
		/// </summary>
        [DataMember()]
        [Description("If self-enrollment is enabled.")]
		public bool SelfEnrollmentEnabled { get; set; }
	}
}
