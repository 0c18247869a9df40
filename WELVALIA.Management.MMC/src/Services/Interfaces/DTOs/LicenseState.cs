/*
 * Holds three license parameters (users, SMS credits, expiry date) together with license and usage
 * information, and derives one overall status from them. An instance is built either from a
 * LicenseState2 or from five parts given directly. The setters are private, so only the
 * constructors fill the properties. Summary reads All and returns the status with the highest
 * numeric value.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.Linq;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract()]
	public class LicenseState
	{
        /// <summary>
        /// Shared fallback instance whose three parameters have different statuses (Disabled,
        /// Warning, Ok) and empty texts, so its Summary is whichever of those has the largest
        /// integer value.
        /// </summary>
        private static readonly LicenseState _empty =
			new LicenseState(
				new LicenseInformation(), 
				new UsageInfo(),
				new LicenseParameterState(LicenseStatus.Disabled, LicenseConstraint.Users, ""),
				new LicenseParameterState(LicenseStatus.Warning, LicenseConstraint.ExpiryDate, ""),
				new LicenseParameterState(LicenseStatus.Ok, LicenseConstraint.SmsCredits, ""));
		public static LicenseState Empty { get { return _empty; } }

		/// <summary>
		/// Maps OtpSmsCredits onto SmsCredits and rebuilds each parameter and the license info
		/// through their copying constructors, while usageInfo is stored as given.
		/// </summary>
		public LicenseState(LicenseState2 newLicenseState, UsageInfo usageInfo)
		{
			Users = new LicenseParameterState(newLicenseState.Users);
			SmsCredits = new LicenseParameterState(newLicenseState.OtpSmsCredits);
			ExpiryDate = new LicenseParameterState(newLicenseState.ExpiryDate);
            LicenseInfo = new LicenseInformation(newLicenseState.LicenseInfo);
		    UsageInfo = usageInfo;
		}

		/// <summary>
		/// The current state of users usage.
		/// </summary>
        [DataMember()]
        [Description("The current state of users usage.")]
		public LicenseParameterState Users { get; private set; }

		/// <summary>
		/// The current state of SMS credits usage.
		/// </summary>
        [DataMember()]
		[Description("The current state of SMS credits usage.")]
		public LicenseParameterState SmsCredits { get; private set; }

		/// <summary>
		/// The current state of subscription expiration.
		/// </summary>
        [DataMember()]
		[Description("The current state of subscription expiration.")]
		public LicenseParameterState ExpiryDate { get; private set; }

		/// <summary>
		/// Information about the current subscription.
		/// </summary>
        [DataMember()]
		[Description("Information about the current subscription.")]
		public LicenseInformation LicenseInfo { get; private set; }

		/// <summary>
		/// Details about the current usage.
		/// </summary>
        [DataMember()]
		[Description("Details about the current usage.")]
		public UsageInfo UsageInfo { get; private set; }

		/// <summary>
		/// Builds a new three-element array on each read, in the order Users, SmsCredits,
		/// ExpiryDate.
		/// </summary>
		public LicenseParameterState[] All { get { return new[] { Users, SmsCredits, ExpiryDate }; } }

		public LicenseStatus Summary
		{
			get
			{
				// First never meets an empty sequence here, but a null parameter throws when its
				// Status is read.
				return All
					.OrderByDescending(warning => (int)warning.Status)
					.First().Status;
			}
		}

		public LicenseState(
			LicenseInformation licenseInfo,
			UsageInfo usageInfo,
			LicenseParameterState users,
			LicenseParameterState smsCredits,
			LicenseParameterState expiryDate)
		{
			LicenseInfo = licenseInfo;
		    UsageInfo = usageInfo;
            Users = users;
			SmsCredits = smsCredits;
			ExpiryDate = expiryDate;
		}

		public override string ToString()
		{
            return $"LicenseInfo: {LicenseInfo}\n UsageInfo: {UsageInfo}\n Users: {Users}\n SmsCredits: {SmsCredits}\n ExpiryDate: {ExpiryDate}\n";
		}
	}
}
