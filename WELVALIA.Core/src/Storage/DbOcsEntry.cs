/*
 * Maps rows of the Ocss table; its four-column unique index, ordered UserName, UserRealm,
 * ComponentId, ComponentType, allows one row per such combination, and only the first two columns
 * also get single-column indexes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
	[Table("Ocss")]
	public class DbOcsEntry : BasicDataEntry
	{
		[MaxLength(255)]
		[Index]
		[Index("IX_Ocss_Unique", Order = 1, IsUnique = true)]
		public string UserName { get; set; }
		[MaxLength(255)]
		[Index]
		[Index("IX_Ocss_Unique", Order = 2, IsUnique = true)]
		public string UserRealm { get; set; }
		[MaxLength(255)]
		[Index("IX_Ocss_Unique", Order = 3, IsUnique = true)]
		public string ComponentId { get; set; }
		[MaxLength(64)]
		[Index("IX_Ocss_Unique", Order = 4, IsUnique = true)]
		public string ComponentType { get; set; }

		public string Details { get; set; }
	}
}
