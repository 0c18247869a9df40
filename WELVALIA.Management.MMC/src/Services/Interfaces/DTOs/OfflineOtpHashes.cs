using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Next OTPs to cache for offline use, plus the key the client must send back later.
	/// </summary>
	[DataContract()]
    public class OfflineOtpHashes
	{
		/// <summary>
		/// Next mobile application OTPs.
		/// </summary>
        [DataMember()]
		[Description("Next mobile application OTPs.")]
		public List<string> Soft { get; set; }

		/// <summary>
		/// Next hard token OTPs.
		/// </summary>
        [DataMember()]
		[Description("Next hard token OTPs.")]
		public List<string> Hard { get; set; }

		/// <summary>
		/// Cache key to be returned back on next online authentication.
		/// </summary>
        [DataMember()]
		[Description("Cache key to be returned back on next online authentication.")]
		public byte[] CacheKey { get; set; }
	}
}
