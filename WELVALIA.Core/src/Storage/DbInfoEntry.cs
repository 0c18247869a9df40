/*
 * Maps the DbInfo table, keyed by a unique Name of up to 255 characters, with Value and Details
 * text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
	[Table("DbInfo")]
	public class DbInfoEntry
	{
		[Key]
		[MaxLength(255)]
		[Index(IsUnique = true)]
		public string Name { get; set; }
		public string Value { get; set; }
		public string Details { get; set; }
	}
}
