/*
 * Describes the criteria for a report query: type identifiers, an optional time range,
 * partial-text matches on user, component, caller and info, realm and result values, and the sort
 * field and order.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System;
using System.Collections.Generic;

namespace WELVALIA.Services.Interfaces.DTOs
{
	[DataContract]
	public class ReportFilter
	{
		[DataMember]
		[Description("Type identifiers.")]
		public IEnumerable<string> Types { get; set; }

		/// <summary>
		/// Both bounds are nullable, so either end of the range can be left open. For example,
		/// setting only TimeFrom means every event from that time on.
		/// </summary>
		[DataMember]
		[Description("Start time.")]
		public DateTime? TimeFrom { get; set; }

		[DataMember]
		[Description("End time.")]
		public DateTime? TimeTo { get; set; }

		[DataMember]
		[Description("Part of user name (for authentication events).")]
		public string User { get; set; }

		[DataMember]
		[Description("Realm ID.")]
		public string Realm { get; set; }

		[DataMember]
		[Description("Part of component type name or component name (for authentication and component events).")]
		public string Component { get; set; }

		[DataMember]
		[Description("Part of caller name.")]
		public string Caller { get; set; }

		[DataMember]
		[Description("Part of info.")]
		public string Info { get; set; }

		[DataMember]
		[Description("Result.")]
		public string Result { get; set; }

		[DataMember]
		[Description("Field by which the result should be sorted.")]
		public string SortField { get; set; }

		[DataMember]
		[Description("Order for sorting (when there is defined a field for sorting).")]
		public string SortOrder { get; set; }
	}
}
