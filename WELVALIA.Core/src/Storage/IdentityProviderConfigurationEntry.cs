/*
 * Maps the IdentityProviderConfigurations table; the unique index puts ServerId first and
 * ConfigurationId second, so a ConfigurationId repeats only under different ServerId values, and
 * each column is also indexed alone.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
	[Table("IdentityProviderConfigurations")]
	public class IdentityProviderConfigurationEntry : BasicDataEntry
	{
		[MaxLength(255)]
		[Index]
		[Index("IX_IdentityProviderConf_ServerId_ConfigurationId", Order = 2, IsUnique = true)]
		public string ConfigurationId { get; set; }
		[MaxLength(255)]
		[Index]
		[Index("IX_IdentityProviderConf_ServerId_ConfigurationId", Order = 1, IsUnique = true)]
		public string ServerId { get; set; }

		public string Details { get; set; }
	}
}
