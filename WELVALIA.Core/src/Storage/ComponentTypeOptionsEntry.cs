/*
 * Maps the ComponentTypesOptions table: a unique ComponentType of up to 64 characters with its
 * Details text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
	[Table("ComponentTypesOptions")]
	public class ComponentTypeOptionsEntry : BasicDataEntry
	{
		[MaxLength(64)]
		[Index(IsUnique = true)]
		public string ComponentType { get; set; }
		public string Details { get; set; }
	}
}
