/*
 * Pairs a directory path string with an account name string, both serialized under their property
 * names.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class LdapPathResult
	{
		[DataMember]
		public string LdapPath { get; set; }

		[DataMember]
		public string SamAccountName { get; set; }
	}
}
