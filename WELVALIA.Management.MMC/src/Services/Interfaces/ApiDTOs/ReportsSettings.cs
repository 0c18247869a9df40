using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Reports settings.
    /// </summary>
    [DataContract]
    public class ReportsSettings
    {
        /// <summary>
        /// Elasticsearch setting to be used for reports.
        /// </summary>
        [DataMember, Description("Elasticsearch setting to be used for reports.")]
        public ElasticSearchSettings ElasticSearch { get; set; }

    }

    /// <summary>
    /// Elasticsearch data to be used for reports.
    /// </summary>
    [DataContract]
    public class ElasticSearchSettings
    {
        /// <summary>
        /// Elasticsearch address to be used for reports.
        /// </summary>
        [DataMember, Description("Elasticsearch address to be used for reports.")]
        public string Address { get; set; }

        /// <summary>
        /// Elasticsearch username to be used for reports.
        /// </summary>
        [DataMember, Description("Elasticsearch username to be used for reports.")]
        public string Username { get; set; }

        /// <summary>
        /// Elasticsearch password to be used for reports.
        /// </summary>
        [DataMember, Description("Elasticsearch password to be used for reports.")]
        public string Password { get; set; }

        /// <summary>
        /// Elasticsearch certificate hash
        /// </summary>
        [DataMember, Description("Elasticsearch certificate hash")]
        public string CertificateHash { get; set; }

        /// <summary>
        /// Number of months to keep elasticsearch data.(0 means keep all)
        /// </summary>
        [DataMember, Description("Number of months to keep elasticsearch data.(0 means keep all)")]
        public int MonthsToKeepData { get; set; }

        /// <summary>
        /// Elasticsearch version info
        /// </summary>
        [DataMember, Description("Elasticsearch version info")]
        public string ElasticsearchVersion { get; set; }
        /// <summary>
        /// Maximum number of returned data from elasticsearch (default 10000) 
        /// </summary>
        [DataMember, Description("Maximum number of returned data from elasticsearch (default 10000)")]
        public int MaxResultWindow { get; set; } = 10000;
    }
}
