/*
 * Serializable pair of strings, Soft and Hard, with no other members.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract()]
	public class LastUsedOfflineOtpHashes
	{
		[DataMember()]
		public string Soft { get; set; }

		[DataMember()]
		public string Hard { get; set; }
	}
}
