/*
 * Carries the version string a server reports in discovery responses.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class ServiceDiscoveryInfo
	{
		[DataMember]
		public string ServerVersion { get; set; }
	}
}
