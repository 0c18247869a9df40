/*
 * Counts realms per category key. ToString prints both values; for example, category "sync" with 4
 * realms gives "(Category = sync, RealmCount = 4)".
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ComponentModel.DataAnnotations;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class RealmCategoryInfo
	{
		[DataMember]
		[Description("Category key.")]
		public string Category { get; set; }

		[DataMember]
		[Description("Count of realms in this category.")]
		public int RealmCount { get; set; }

		public override string ToString()
		{
			return $"(Category = {Category}, RealmCount = {RealmCount})";
		}
	}
}
