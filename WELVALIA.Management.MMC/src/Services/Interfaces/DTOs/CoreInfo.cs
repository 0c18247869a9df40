/*
 * Carries the server's identity and environment as a data contract: language, product type, three
 * version strings, two link descriptors, and operating system facts. Every property carries
 * DataMember, so each one is part of the serialized shape, including the two at the end that are
 * kept out of the Swagger description.
 */
using WELVALIA.Core.Licensing.Interfaces;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class CoreInfo
	{
		[DataMember]
		[Description("Authentication Server language ID.")]
		public int LangID { get; set; }

		[DataMember]
		[Description("Authentication Server language code.")]
		public string LangCode { get; set; }

		[DataMember]
		[Description("Authentication Server standardized product type string.")]
		public string ProductType { get; set; }

		/// <summary>
		/// Nothing here ties the three version strings together; each is set on its own. A producer
		/// filling them from the described formats would pair a full "5.2.1234.1033" with a short
		/// "5.2" and a major "5".
		/// </summary>
		[DataMember]
		[Description("Authentication Server version - full version - major.minor.build.language.")]
		public string ProductVersion { get; set; }

		[DataMember]
		[Description("Authentication Server version - short version - major.minor.")]
		public string ProductVersionShort { get; set; }

		[DataMember]
		[Description("Authentication Server version - just major.")]
		public string ProductVersionMajor { get; set; }

		[DataMember]
		[Description("URL to offer the user in various situations related to Users consumption.")]
		public UrlInfo UrlInfo_User { get; set; }

		[DataMember]
		[Description("URL to offer the user in various situations related to OTP SMS consumption.")]
		public UrlInfo UrlInfo_OTPSMS { get; set; }

		[DataMember]
		[Description("Authentication Server platform (32-bit or 64-bit).")]
		public string Platform { get; set; }

		[DataMember]
		[Description("Authentication Server operating system build number.")]
		public string OsBuild { get; set; }

		[DataMember]
		[Description("Authentication Server operating system type (server, ...).")]
		public string OsType { get; set; }

		/// <summary>
		/// SwaggerWcfHidden only removes this member and TraceID from the generated API
		/// description. Both are still DataMembers, so they are serialized and readable by any
		/// client that parses the payload.
		/// </summary>
		[DataMember]
		[SwaggerWcfHidden]
		public uint ApplicationCode { get; set; }

		[DataMember]
		[SwaggerWcfHidden]
		public string TraceID { get; set; }
	}
}
