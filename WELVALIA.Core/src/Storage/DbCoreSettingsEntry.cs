/*
 * Maps settings to the CoreSettings table; the composite unique index orders Key before Scope, so
 * each Key occurs at most once per Scope.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
	[Table("CoreSettings")]
	public class DbCoreSettingsEntry : BasicDataEntry
	{
		[MaxLength(255)]
		[Index]
		[Index("IX_CoreSettings_Key_Scope", Order = 2, IsUnique = true)]
		public string Scope { get; set; }
		[MaxLength(255)]
		[Index]
		[Index("IX_CoreSettings_Key_Scope", Order = 1, IsUnique = true)]
		public string Key { get; set; }
		public string Value { get; set; }
	}
}
