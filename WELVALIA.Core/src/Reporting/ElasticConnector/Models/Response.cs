/*
 * Base reply shape for count and delete responses. Every field is a reference or nullable type, so
 * a field absent from the JSON stays null rather than defaulting to zero or false.
 */
using Newtonsoft.Json;

namespace WELVALIA.Core.Reporting.ElasticConnector.Models
{
    public class Response
    {
        [JsonProperty(PropertyName = "error")]
        public Error Error { get; set; }

        /// <summary>
        /// Null when the reply has no status field, which lets callers tell an absent field from an
        /// explicit value.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int? Status { get; set; }

        [JsonProperty(PropertyName = "acknowledged")]
        public bool? Acknowledged { get; set; }
    }

    /// <summary>
    /// Error detail from the server. RootCause holds nested entries of the same shape, so causes
    /// can be walked recursively.
    /// </summary>
    public class Error
    {
        [JsonProperty(PropertyName = "root_cause")]
        public Error[] RootCause { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "reason")]
        public string Reason { get; set; }

        [JsonProperty(PropertyName = "resourcetype")]
        public string ResourceType { get; set; }

        [JsonProperty(PropertyName = "resourceid")]
        public string ResourceId { get; set; }

        [JsonProperty(PropertyName = "index_uuid")]
        public string IndexUuid { get; set; }

        [JsonProperty(PropertyName = "index")]
        public string Index { get; set; }
    }
}
