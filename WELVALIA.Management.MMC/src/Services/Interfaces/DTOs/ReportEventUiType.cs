/*
 * Wraps an event type's display name in its own contract, so other report types can hold or list
 * it as an object.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class ReportEventUiType
    {
        [DataMember]
        [Description("Type display name.")]
        public string Name { get; set; }
    }
}
