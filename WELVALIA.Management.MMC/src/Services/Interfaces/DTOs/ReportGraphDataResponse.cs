using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.DTOs
{
	/// <summary>
	/// Chart payload for reports. Time labels and time sets form the line series, and the pie sets
	/// form the summary series.
	/// </summary>
	[DataContract()]
	public class ReportGraphDataResponse
	{
		/// <summary>
		/// Time data labels
		/// </summary>
		[DataMember()]
		[Description("Time data labels")]
		public IList<DateTime> TimeDataLabels { get; set;}

		/// <summary>
		/// Time data grouping. Possible values: minute, hour, day, month, year
		/// </summary>
		[DataMember()]
		[Description("Time data grouping. Possible values: minute, hour, day, month, year")]
		public string TimeDataGrouping { get; set; }

		/// <summary>
		/// Time data sets
		/// </summary>
		[DataMember()]
		[Description("Time data sets")]
		public IList<ReportGraphTimeSet> TimeDataSets { get; set; }

		/// <summary>
		/// Index of last returned report event from filtered result
		/// </summary>
		[DataMember()]
		[Description("Index of last returned report event from filtered result")]
		public IList<ReportGraphResumeSet> PieDataSets { get; set; }
	}
}
