/*
 * Reports a synchronized realm's LDAP connection settings, sync interval and last run time. Its
 * first six members match RealmSyncParams by name and type, and LastSync takes the place of
 * RealmSyncParams' RunImmediately flag.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System;
using System.ComponentModel.DataAnnotations;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class GetSyncRealmResult
	{
		[DataMember]
		[Description("Server address in the form LDAP://server:ip.")]
		public string ServerPath { get; set; }

		[DataMember]
		[Description("Influences default user name attribute and authentication type. Possible values: 0 - Windows, 1 - Samba, 2 - Mac, 3 - custom.")]
		public LdapServerType LdapType { get; set; }

		/// <summary>
		/// An example of the described format is "a=b;objFilter=(objectClass=user)". It holds two
		/// parameters split at ';', and a new line may split them instead. The string is kept as
		/// text here and parsed elsewhere.
		/// </summary>
		[DataMember]
		[Description("Configuration string for querying the data on LDAP server. Configuration contains a list of the configuration parameters delimited by the ';' or new line separator. A configuration parameter is defined using the syntax \"parameter=value\". Minimal required configuration parameter is \"objFilter\" which is used as a filter for selecting the user objects on the LDAP.")]
		public string ConfigStr { get; set; }

		[DataMember]
		[Description("Login to the LDAP server - user name.")]
		public string User { get; set; }

		[DataMember]
		public string Password { get; set; }

		[DataMember]
		[Description("Automatic synchronization interval. 0 means automatic synchronization is disabled.")]
		public int SyncInterval { get; set; }

		/// <summary>
		/// This member is not nullable, so a realm that has never synchronized still carries a
		/// value. That value is DateTime.MinValue unless the producer sets another.
		/// </summary>
		[DataMember]
		[Description("Time of the last synchronization.")]
		public DateTime LastSync { get; set; }
	}
}
