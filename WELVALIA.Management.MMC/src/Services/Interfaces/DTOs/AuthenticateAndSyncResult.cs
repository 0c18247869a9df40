using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Reply to an online authentication that also refreshes the client's offline cache.
	/// </summary>
	[DataContract()]
    public class AuthenticateAndSyncResult
	{
		/// <summary>
		/// Result of current authentication.
		/// </summary>
        [DataMember()]
		[Description("Result of current authentication.")]
		public AuthResult AuthenticationResult { get; set; }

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

		/// <summary>
		/// FIDO data for offline cache.
		/// </summary>
        [DataMember()]
		[Description("FIDO data for offline cache.")]
		public OfflineFido Fido { get; set; }
	}
}
