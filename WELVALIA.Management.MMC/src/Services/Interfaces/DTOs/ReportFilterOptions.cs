/*
 * Lists the event types and result values a report filter can offer. The list initializers run
 * only when code constructs the object. DataContract deserialization skips them, so a payload
 * without these keys leaves both lists null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class ReportFilterOptions
    {
        [DataMember]
        [Description("Report event types")]
        public IList<ReportEventUiType> ReportEventTypes { get; set; } = new List<ReportEventUiType>();

        [DataMember]
        [Description("Report result types")]
        public IList<string> ReportResultTypes { get; set; } = new List<string>();
    }
}
