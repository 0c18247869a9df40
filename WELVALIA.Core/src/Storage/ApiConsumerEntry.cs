/*
 * Maps API consumers to the ApiConsumers table; the composite unique index orders Type before
 * ApiUsername, so a username occurs once per credentials type.
 */
using WELVALIA.Services.Interfaces.DTOs;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
    [Table("ApiConsumers")]
	public class ApiConsumerEntry : BasicDataEntry
	{
		[MaxLength(255)]
		[Index]
		[Index("IX_ApiConsumers_Type_ApiUsername", Order = 2, IsUnique = true)]
		public string ApiUsername { get; set; }
		public string Name { get; set; }
		[Index]
		[Index("IX_ApiConsumers_Type_ApiUsername", Order = 1, IsUnique = true)]
		public CredentialsType Type { get; set; }
		public string Details { get; set; }
	}
}
