using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Reply to a push challenge that also refreshes the offline cache.
	/// </summary>
	[DataContract()]
    public class PushChallengeAndSyncRes
	{
		/// <summary>
		/// Result of current authentication.
		/// </summary>
        [DataMember()]
		[Description("Result of current authentication.")]
		public PushChallengeRes PushChallengeResult { get; set; }

		/// <summary>
		/// Data to store in offline cache.
		/// </summary>
        [DataMember()]
		[Description("Data to store in offline cache.")]
		public OfflineOtpHashes OfflineOtpHashes { get; set; }

		/// <summary>
		/// Pre-generated master recovery key to be stored in offline cache.
		/// </summary>
        [DataMember()]
		[Description("Pre-generated master recovery key to be stored in offline cache.")]
		public Mrk MasterRecoveryKey { get; set; }
	}
}
