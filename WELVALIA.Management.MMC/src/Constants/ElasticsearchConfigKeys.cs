
namespace WELVALIA.Constants
{
    /// <summary>
    /// Key names for the Elasticsearch settings. The password and certificate hash are stored under
    /// these names as well.
    /// </summary>
    public class ElasticsearchConfigKeys : AlrilixConfigKeys
    {
        /* Elasticsearch address key */
        public const string ElasticsearchAddressKey = "ElasticsearchAddress";
        /* Elasticsearch user name key */
        public const string ElasticsearchUserNameKey = "ElasticsearchUserName";
        /* Elasticsearch user password key */
        public const string ElasticsearchUserPasswordKey = "ElasticsearchUserPassword";
        /* Elasticsearch external access key */
        public const string ElasticsearchExternalAccessKey = "ElasticsearchExternalAccess";
        /* Elasticsearch certificate hash key */
        public const string ElasticsearchCertificateHashKey = "ElasticsearchCertificateHash";

        /// <summary>
        /// The private constructor blocks instances, so only the constants are used.
        /// </summary>
        private ElasticsearchConfigKeys()
        {
        }
    }
}
