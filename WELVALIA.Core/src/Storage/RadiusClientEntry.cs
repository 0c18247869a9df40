/*
 * Maps the RadiusClients table; the unique index orders ServerId before ClientId, so each ClientId
 * occurs once per ServerId, and both columns are also indexed alone.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
	[Table("RadiusClients")]
	public class RadiusClientEntry : BasicDataEntry
	{
		[MaxLength(255)]
		[Index]
		[Index("IX_RadiusClients_ServerId_ClientId", Order = 2, IsUnique = true)]
		public string ClientId { get; set; }
		[MaxLength(255)]
		[Index]
		[Index("IX_RadiusClients_ServerId_ClientId", Order = 1, IsUnique = true)]
		public string ServerId { get; set; }

		public string Details { get; set; }
	}
}
