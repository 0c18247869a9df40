/*
 * Describes one invitation code: its name, code, timestamps, usage counters, cancel state and
 * creator. Expired and both counters are stored values, not computed here, so they reflect
 * whatever the producer set when it built the object.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class Invitation
	{
		[DataMember]
		[Description("Invitation display name.")]
		public string Name { get; set; }

		[DataMember]
		[Description("Invitation code.. Has to be provided by the component to use this invitation.")]
		public string Code { get; set; }

		[DataMember]
		[Description("Creation time.")]
		public DateTime Created { get; set; }

		[DataMember]
		[Description("Creation time.")]
		public DateTime Expires { get; set; }

		[DataMember]
		[Description("If it is expired (see Expires).")]
		public bool Expired { get; set; }

		[DataMember]
		[Description("How many times it was already used.")]
		public uint UsedCount { get; set; }

		/// <summary>
		/// Both counters are unsigned, so neither can be negative. For example, UsedCount 3 with
		/// MaxUsages 5 leaves two uses, but nothing in this class checks or enforces that limit.
		/// </summary>
		[DataMember]
		[Description("How many times the invitation can be used. The same invitation can be used for multiple components.")]
		public uint MaxUsages { get; set; }

		[DataMember]
		[Description("If the invitation was manually canceled.")]
		public bool Canceled { get; set; }

		[DataMember]
		[Description("User name which created the invitation.")]
		public string CreatedBy { get; set; }
	}
}
