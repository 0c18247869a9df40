/*
 * Counts of active, OTP and SMS users, with component-wise addition and subtraction for combining
 * or comparing totals.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class UsageInfo
	{
		public UsageInfo()
		{
			ActiveUsers = 0;
			SmsUsers = 0;
			OtpUsers = 0;
		}

		public static UsageInfo operator +(UsageInfo u1, UsageInfo u2)
		{
			return new UsageInfo{
				ActiveUsers = u1.ActiveUsers + u2.ActiveUsers,
				OtpUsers = u1.OtpUsers + u2.OtpUsers,
				SmsUsers = u1.SmsUsers + u2.SmsUsers
			};
		}

		/// <summary>
		/// Results are not clamped: (active 5, OTP 2, SMS 1) minus (3, 2, 0) gives (2, 0, 1), and
		/// counts can go negative.
		/// </summary>
		public static UsageInfo operator -(UsageInfo u1, UsageInfo u2)
		{
			return new UsageInfo{
				ActiveUsers = u1.ActiveUsers - u2.ActiveUsers,
				OtpUsers = u1.OtpUsers - u2.OtpUsers,
				SmsUsers = u1.SmsUsers - u2.SmsUsers
			};
		}

        [DataMember]
        public int ActiveUsers { get; set; }

        [DataMember]
        public int OtpUsers { get; set; }

        [DataMember]
        public int SmsUsers { get; set; }

		/// <summary>
		/// True when any count is positive; zero or negative counts alone give false.
		/// </summary>
		public bool Any
		{
			get { return OtpUsers > 0 || SmsUsers > 0 || ActiveUsers > 0; }
		}

		public override string ToString()
		{
			return string.Format("ActiveUsers: {0}, OtpUsers: {1}, SmsUsers: {2}",
				ActiveUsers, OtpUsers, SmsUsers);
		}
	}
}
