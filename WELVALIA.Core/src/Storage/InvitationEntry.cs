/*
 * Maps the Invitations table: a unique Name of up to 255 characters with Code and Details text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
	[Table("Invitations")]
	public class InvitationEntry : BasicDataEntry
	{
		[MaxLength(255)]
		[Index(IsUnique = true)]
		public string Name { get; set; }
		public string Code { get; set; }
		public string Details { get; set; }
	}
}
