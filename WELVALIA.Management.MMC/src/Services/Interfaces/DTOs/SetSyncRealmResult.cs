/*
 * Data contract that pairs a realm name with the SyncRealmDone counts recorded for it.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract()]
	public class SetSyncRealmResult
	{
		[DataMember()]
		public string RealmName { get; set; }

        [DataMember()]
		public SyncRealmDone Processed { get; set; }
	}
}
