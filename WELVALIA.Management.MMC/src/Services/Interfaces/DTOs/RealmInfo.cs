/*
 * Describes one realm: its basic data, whether users can be created and deleted in it, an optional
 * user count, its sync state and its editable settings. ToString includes only the first three, so
 * SyncType and Settings never appear in its output.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class RealmInfo
	{
		[DataMember]
		[Description("Basic realm information.")]
		public UserRealm_WithInfo Realm { get; set; }

		[DataMember]
		[Description("If users can be manipulated using CreateUser and DeleteUser. Is false for the default realm in AD mode (because ALRILIX does not own the users - they exist in the Active Directory).")]
		public bool OwnsUsers { get; set; }

		/// <summary>
		/// Null when the count was not requested. ToString then prints an empty value, giving
		/// "UserCount = )".
		/// </summary>
		[DataMember]
		[Description("Count of users in the realm. Returned only if requested.")]
		public int? UserCount { get; set; }

		[DataMember]
		[Description("Information about realm synchronization for synchronized realms. Possible values: 0 - synchronization not set up, 1 - automatic synchronization disabled, 2 - automatic synchronization enabled.")]
		public RealmSyncType SyncType { get; set; }

		[DataMember]
		[Description("Editable realm settings.")]
		public RealmSettings Settings { get; set; }

		public override string ToString()
		{
			return $"(Realm = {Realm}, OwnsUsers = {OwnsUsers}, UserCount = {UserCount})";
		}
	}
}
