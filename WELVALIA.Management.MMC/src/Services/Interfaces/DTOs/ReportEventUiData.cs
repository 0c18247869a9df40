/*
 * Presents one report event in a display-oriented shape: an identifier, an optional UTC time, a
 * type object carrying its display name, and string fields for user, realm, component, caller,
 * details and result. Every member is a reference or nullable type, so any of them may be null in
 * a payload.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class ReportEventUiData
    {
        [DataMember]
        [Description("Unique identifier.")]
        public string Id { get; set; }

        [DataMember]
        [Description("Event time (UTC).")]
        public DateTime? Time { get; set; }

        [DataMember]
        [Description("Event type details.")]
        public ReportEventUiType Type { get; set; }

        [DataMember]
        [Description("User name (for authentication events).")]
        public string User { get; set; }

        [DataMember]
        [Description("User realm ID (for authentication events).")]
        public string Realm { get; set; }

        [DataMember]
        [Description("Component type name (for authentication and component events).")]
        public string ComponentType { get; set; }

        [DataMember]
        [Description("Component name (for authentication and component events).")]
        public string Component { get; set; }

        [DataMember]
        [Description("Event details.")]
        public string Info { get; set; }

        /// <summary>
        /// One string holds either a name or a SID. A consumer cannot tell from this field alone
        /// which of the two it received.
        /// </summary>
        [DataMember]
        [Description("Caller name or sid")]
        public string Caller { get; set; }

        [DataMember]
        [Description("Event result (success or failure).")]
        public string Result { get; set; }
    }
}
