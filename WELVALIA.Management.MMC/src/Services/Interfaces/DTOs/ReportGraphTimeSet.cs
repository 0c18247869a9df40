/*
 * One labelled series for a time chart. Data holds one count per time slot, in the order the
 * producer fills it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class ReportGraphTimeSet
	{
		[DataMember]
		[Description("Event type label")]
		public string Label { get; set; }

		[DataMember]
		[Description("Events count")]
		public IList<long> Data { get; set; }
	}
}
