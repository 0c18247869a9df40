using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Sent on the next online authentication to report which offline OTPs were used and where they
	/// sat in the cache.
	/// </summary>
	[DataContract()]
    public class LastUsedOfflineOtpHashesWithOffsets
	{
		/// <summary>
		/// Last used mobile OTP in offline mode.
		/// </summary>
        [DataMember()]
		[Description("Last used mobile OTP in offline mode.")]
		public string Soft { get; set; }

		/// <summary>
		/// Last hard token OTP in offline mode.
		/// </summary>
        [DataMember()]
		[Description("Last hard token OTP in offline mode.")]
		public string Hard { get; set; }

		/// <summary>
		/// Offset of last used mobile OTP in offline cache (the first OTP has offset 0).
		/// </summary>
        [DataMember()]
		[Description("Offset of last used mobile OTP in offline cache (the first OTP has offset 0).")]
		public int? SoftRelativeOffset { get; set; }

		/// <summary>
		/// Offset of last used hard token OTP in offline cache (the first OTP has offset 0).
		/// </summary>
        [DataMember()]
		[Description("Offset of last used hard token OTP in offline cache (the first OTP has offset 0).")]
		public int? HardRelativeOffset { get; set; }

		/// <summary>
		/// Key returned from previous authentication.
		/// </summary>
        [DataMember()]
		[Description("Key returned from previous authentication.")]
		public byte[] CacheKey { get; set; }
	}
}
