using System.Linq;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// First level interpretation of the detailed license information.
	/// </summary>
	[DataContract]
	public class LicenseState
	{
		/// <summary>
		/// The shared Empty instance reports Users as Disabled, so its Summary is the worst status
		/// among the three parameters.
		/// </summary>
		private static readonly LicenseState _empty = new LicenseState(
			new LicenseInfo(), new UsageInfo(),
			new LicenseParameterState(LicenseStatus.Disabled, LicenseConstraint.Users, ""),
			new LicenseParameterState(LicenseStatus.Warning, LicenseConstraint.ExpiryDate, ""),
			new LicenseParameterState(LicenseStatus.Ok, LicenseConstraint.SmsCredits, ""));

		/// <summary>
		/// Indicates the state of users OTP tokens against the license.
		/// </summary>
		[DataMember]
		public LicenseParameterState Users { get; private set; }

		/// <summary>
		/// Indicates the state of SMS Credits against the license.
		/// </summary>
		[DataMember]
		public LicenseParameterState SmsCredits { get; private set; }

		/// <summary>
		/// Indicates the state of the license expiry date.
		/// </summary>
		[DataMember]
		public LicenseParameterState ExpiryDate { get; private set; }

		/// <summary>
		/// The current license
		/// </summary>
		[DataMember]
		public LicenseInfo LicenseInfo { get; private set; }

		[DataMember]
		public UsageInfo UsageInfo { get; private set; }

		/// <summary>
		/// A new array is built on each call, in the order Users, SmsCredits, ExpiryDate.
		/// </summary>
		public LicenseParameterState[] All
		{
			get
			{
				return new[] { Users, SmsCredits, ExpiryDate };
			}
		}

		/// <summary>
		/// This takes the worst LicenseLogic of all the checked parameters.
		/// </summary>
		public LicenseStatus Summary
		{
			get
			{
				// Ranks statuses by their integer value, so the enum order must run from best to
				// worst. On a tie, the stable sort keeps All's order.
				var orderedWarnings = All.OrderByDescending(warning => (int)warning.Status);
				
				// 'State' is the maximum parameter LicenseLogic.
				var state = orderedWarnings.First();
				return state.Status;
			}
		}

		public LicenseState(LicenseInfo licenseInfo, UsageInfo usageInfo, LicenseParameterState users, LicenseParameterState smsCredits, LicenseParameterState expiryDate)
		{
			LicenseInfo = licenseInfo;
			UsageInfo = usageInfo;
			Users = users;
			SmsCredits = smsCredits;
			ExpiryDate = expiryDate;
		}

		public override string ToString()
		{
			return string.Format("LicenseInfo: {3}\n UsageInfo: {4}\n Users: {0}\n SmsCredits: {1}\n ExpiryDate: {2}\n", Users, SmsCredits, ExpiryDate, LicenseInfo, UsageInfo);
		}

		public static LicenseState Empty
		{
			get { return _empty; }
		}
	}
}
