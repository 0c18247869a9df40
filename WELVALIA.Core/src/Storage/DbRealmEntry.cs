/*
 * Maps realms to the Realms table, unique per KeyId and KeyType pair, holding name, suffix,
 * category, sync options, OrganizationalUnitsJson and Settings text.
 */
using WELVALIA.Utilities.Realms;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
	[Table("Realms")]
	public class DbRealmEntry : BasicDataEntry
	{
		[MaxLength(255)]
		[Index]
		[Index("IX_Realms_KeyId_KeyType", Order = 1, IsUnique = true)]
		public string KeyId { get; set; }
		[MaxLength(255)]
		[Index]
		[Index("IX_Realms_KeyId_KeyType", Order = 2, IsUnique = true)]
		public string KeyType { get; set; }
		public string Name { get; set; }
		public int NameSuffix { get; set; }
		public string Category { get; set; }
		public RealmSyncOptions SyncOptions { get; set; }
		public string OrganizationalUnitsJson { get; set; }
		public string Settings { get; set; }

		/// <summary>
		/// Passes the stored LastSync through the caller's conversion and writes the result back;
		/// with a null SyncOptions nothing changes.
		/// </summary>
		public override void FixDateTimeFromDb(Func<DateTime, DateTime> fixingFunc)
		{
			if (SyncOptions != null)
			{
				SyncOptions.LastSync = fixingFunc(SyncOptions.LastSync);
			}
		}
	}
}
