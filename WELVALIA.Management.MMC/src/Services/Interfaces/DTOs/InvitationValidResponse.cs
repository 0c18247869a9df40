/*
 * Answers whether an invitation is valid and, if it is, which permissions and integration type go
 * with it. Permissions is nullable so an invalid result can leave it empty. Both extra members are
 * hidden from Swagger yet still serialized.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class InvitationValidResponse
	{
		[DataMember]
		[Description("If the invitation is valid.")]
		public bool Valid { get; set; }

		[DataMember]
		[Description("If the invitation is valid, permissions of the invitation.")]
		[SwaggerWcfHidden]
		public InvitationPermissions? Permissions { get; set; }

		[DataMember]
		[Description("Type of environment where this invitation can be used.")]
		[SwaggerWcfHidden]
		public IntegrationType IntegrationType { get; set; }
	}
}
