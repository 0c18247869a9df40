/*
 * Maps a count reply's count and _shards fields, and inherits Response's error fields.
 */
using Newtonsoft.Json;

namespace WELVALIA.Core.Reporting.ElasticConnector.Models
{
    public class CountResponse : Response
    {
        [JsonProperty(PropertyName = "count")]
        public long Count { get; set; }

        [JsonProperty(PropertyName = "_shards")]
        public Shards Shards { get; set; }
    }
}
