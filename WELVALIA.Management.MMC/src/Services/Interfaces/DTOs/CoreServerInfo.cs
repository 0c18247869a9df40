/*
 * Describes how a client can reach the server: internal addresses and the certificate they come
 * from, an optional external address with its own certificate, and a flag that leaves internal
 * addresses out of an invitation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class CoreServerInfo
	{
		[DataMember]
		[Description("List of possible internal addresses to connect to. The addresses are obtained from the server's HTTPS certificate.")]
		public List<string> Addresses { get; set; }

		[DataMember]
		[Description("Server's HTTPS certificate thumbprint.")]
		public string CertificateThumbprint { get; set; }

		/// <summary>
		/// Nullable, so a missing certificate date serializes as null rather than
		/// DateTime.MinValue. The external expiry below works the same way.
		/// </summary>
		[DataMember]
		[Description("Server's HTTPS certificate expiration time.")]
		public DateTime? CertificateValidity_NotAfter { get; set; }

		[DataMember]
		[Description("External address to connect to.")]
		public string ExternalAddress { get; set; }

		[DataMember]
		[Description("Proxy's HTTPS certificate thumbprint.")]
		public string ExternalCertificateThumbprint { get; set; }

		[DataMember]
		[Description("Proxy's HTTPS certificate expiration time.")]
		public DateTime? ExternalCertificateValidity_NotAfter { get; set; }

		[DataMember]
		[Description("Do not include internal addresses in the invitation.")]
		public bool NoIncludeInternal { get; set; }
	}
}
