/*
 * Data contract holding three integer counts (added, updated and deleted), each defaulting to
 * zero.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract()]
	public class SyncRealmDone
	{
		[DataMember()]
		public int AddedCount { get; set; }

		[DataMember()]
		public int UpdatedCount { get; set; }

		[DataMember()]
		public int DeletedCount { get; set; }
	}
}
