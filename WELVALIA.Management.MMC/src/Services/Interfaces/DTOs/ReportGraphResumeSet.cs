/*
 * One labelled total for a summary chart: an event type label and its count as a long.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class ReportGraphResumeSet
	{
		[DataMember]
		[Description("Event type label")]
		public string Label { get; set; }

		[DataMember]
		[Description("Event type count")]
		public long Count { get; set; }
	}
}
