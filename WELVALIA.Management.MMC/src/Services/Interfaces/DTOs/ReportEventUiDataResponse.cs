/*
 * Returns one page of filtered report events, together with the totals and row positions needed to
 * page through them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class ReportEventUiDataResponse
    {
        [DataMember]
        [Description("Filtered report events")]
        public IList<ReportEventUiData> ReportEvents { get; set; }

        /// <summary>
        /// Counts are long, while row indexes and the window size are int. Totals can therefore be
        /// larger than what a single page's indexes can address.
        /// </summary>
        [DataMember]
        [Description("Count of all report events on server")]
        public long TotalCount { get; set; }

        [DataMember]
        [Description("Count of report events on server matching filter")]
        public long FilteredCount { get; set; }

        /// <summary>
        /// Both row indexes refer to positions in the filtered result, not in all events. They
        /// relate to FilteredCount, not TotalCount.
        /// </summary>
        [DataMember]
        [Description("Index of first returned report event from filtered result")]
        public int FirstRowIndex { get; set; }

        [DataMember]
        [Description("Index of last returned report event from filtered result")]
        public int LastRowIndex { get; set; }

        [DataMember]
        [Description("Maximum count of possibly returned report events")]
        public int MaxResultWindow { get; set; }
    }
}
