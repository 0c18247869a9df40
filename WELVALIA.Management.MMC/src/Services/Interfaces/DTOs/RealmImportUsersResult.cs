/*
 * Returns how many users an import brought in, as a single serialized count.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ComponentModel.DataAnnotations;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class RealmImportUsersResult
	{
		[DataMember]
		public int ImportedUserCount { get; set; }
	}
}
