/*
 * Maps a delete-by-query reply: timing, timeout flag, counts of matched, deleted, conflicting and
 * no-op documents, batch and throttling figures, retries and failures. It also inherits Response's
 * error, status and acknowledged fields, so a single type covers both success and error bodies.
 */
using Newtonsoft.Json;

namespace WELVALIA.Core.Reporting.ElasticConnector.Models
{
    public class DeleteResponse : Response
    {
        [JsonProperty(PropertyName = "took")]
        public int Took { get; set; }

        [JsonProperty(PropertyName = "timed_out")]
        public bool TimedOut { get; set; }

        /// <summary>
        /// Documents the request matched; Deleted can be lower when conflicts or no-ops occur.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public int Total { get; set; }

        [JsonProperty(PropertyName = "deleted")]
        public int Deleted { get; set; }

        [JsonProperty(PropertyName = "batches")]
        public int Batches { get; set; }

        [JsonProperty(PropertyName = "version_conflicts")]
        public int VersionConflicts { get; set; }

        [JsonProperty(PropertyName = "noops")]
        public int Noops { get; set; }

        [JsonProperty(PropertyName = "retries")]
        public Retries Retries { get; set; }

        [JsonProperty(PropertyName = "throttled_millis")]
        public int ThrottledMillis { get; set; }

        /// <summary>
        /// Fractional rate, so float rather than int.
        /// </summary>
        [JsonProperty(PropertyName = "requests_per_second")]
        public float RequestsPerSecond { get; set; }

        [JsonProperty(PropertyName = "throttled_until_millis")]
        public int ThrottledUntilMillis { get; set; }

        /// <summary>
        /// Failure entries are kept as untyped objects, so their contents are not mapped to a
        /// model.
        /// </summary>
        [JsonProperty(PropertyName = "failures")]
        public object[] Failures { get; set; }
    }

    /// <summary>
    /// Retry counts split between bulk writes and search requests.
    /// </summary>
    public class Retries
    {
        [JsonProperty(PropertyName = "bulk")]
        public int Bulk { get; set; }

        [JsonProperty(PropertyName = "search")]
        public int Search { get; set; }
    }
}
