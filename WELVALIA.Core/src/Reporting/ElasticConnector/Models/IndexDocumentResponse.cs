/*
 * Maps the reply to indexing a single document: target index, type, id, version, sequence number,
 * primary term, result string and shard summary. It doesn't derive from Response, so an error body
 * is not mapped to typed fields here.
 */
using Newtonsoft.Json;

namespace WELVALIA.Core.Reporting.ElasticConnector.Models
{
    public class IndexDocumentResponse
    {
        [JsonProperty(PropertyName = "_shards")]
        public Shards Shards { get; set; }

        [JsonProperty(PropertyName = "_index")]
        public string Index { get; set; }

        [JsonProperty(PropertyName = "_type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "_id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "_version")]
        public int Version { get; set; }

        [JsonProperty(PropertyName = "_seq_no")]
        public int SeqNo { get; set; }

        [JsonProperty(PropertyName = "_primary_term")]
        public int PrimaryTerm { get; set; }
        
        /// <summary>
        /// Outcome of the write as the server's raw string, not an enum.
        /// </summary>
        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }
    }
}
