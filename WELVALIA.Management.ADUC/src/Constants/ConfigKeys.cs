/*
 * Groups configuration key names by area as string constants. Each group derives from a shared
 * abstract base that answers whether a key is secured. Each group class has a private constructor,
 * so it only serves as a namespace for its constants, and its inherited static IsSecured can be
 * called through it, e.g. ProductConfigKeys.IsSecured(ProductConfigKeys.DbConnectionStringKey).
 */
using System.Collections.Generic;
using WELVALIA.Services.Connector;

namespace WELVALIA.Constants
{
    /// <summary>
    /// Base class for the key groups; it holds no key constants of its own.
    /// </summary>
    public abstract class AlrilixConfigKeys
    {
        /// <summary>
        /// Being static and protected, one list instance is shared by the base and every derived
        /// key group; IsSecured does not read it.
        /// </summary>
        protected static List<string> _securedKeys = new List<string>();

        /// <summary>
        /// Compares against six literal names with ordinal, case-sensitive string equality:
        /// "DbConnectionString" gives true, "dbconnectionstring" or null gives false. Each literal
        /// equals one of the key constants below (two product, one computer, one Elasticsearch, two
        /// web admin), so renaming one of those constants requires changing the matching literal
        /// here.
        /// </summary>
        public static bool IsSecured(string configKey)
        {
            return configKey == "DbConnectionString"
                || configKey == "ProvisioningProxyPassword"
                || configKey == "WebConsolePassword"
                || configKey == "WebConsolePasswordSalt"
                || configKey == "ElasticsearchUserPassword"
                || configKey == "AuthenticationServerAccess"
                ;
        }
    }

    public class ProductConfigKeys : AlrilixConfigKeys
    {
        public const string AlrilixServicePortKey = "AlrilixServicePort";
        public const string AlrilixAuthApiServicePortKey = "AlrilixAuthApiServicePort";
        public const string DbTypeKey = "DbType";
        public const string DbConnectionStringKey = "DbConnectionString";
        public const string RadiusListenPortKey = "RadiusListenPort";
        public const string ProvisioningProxyEnabledKey = "ProvisioningProxyEnabled";
        public const string ProvisioningProxyServerKey = "ProvisioningProxyServer";
        public const string ProvisioningProxyPortKey = "ProvisioningProxyPort";
        public const string ProvisioningProxyUserKey = "ProvisioningProxyUser";
        public const string ProvisioningProxyPasswordKey = "ProvisioningProxyPassword";

        /// <summary>
        /// The private constructor stops instances; this rule applies to each key group below.
        /// </summary>
        private ProductConfigKeys() { }
    }

    public class ComputerConfigKeys : AlrilixConfigKeys
    {
        public const string IntegrationModeKey = "IntegrationMode";
        public const string AuthenticationServerAccessKey = "AuthenticationServerAccess";
        public const string AuthenticationServerAddressPrimaryKey = "AuthenticationServerAddress";
        public const string AuthenticationServerAddressSecondaryKey = "AuthenticationServerAddress_Secondary";
        public const string AuthenticationServerAddressOtherKey = "AuthenticationServerAddress_Other";

        private ComputerConfigKeys() { }
    }

    public class ElasticsearchConfigKeys : AlrilixConfigKeys
    {
        public const string ElasticsearchAddressKey = "ElasticsearchAddress";
        public const string ElasticsearchUserNameKey = "ElasticsearchUserName";
        public const string ElasticsearchUserPasswordKey = "ElasticsearchUserPassword";
        public const string ElasticsearchExternalAccessKey = "ElasticsearchExternalAccess";
        public const string ElasticsearchCertificateHashKey = "ElasticsearchCertificateHash";

        private ElasticsearchConfigKeys() { }
    }

    public class WebAdminConfigKeys : AlrilixConfigKeys
    {
        public const string WebConsoleUserKey = "WebConsoleUser";
        public const string WebConsolePasswordKey = "WebConsolePassword";
        public const string WebConsolePasswordSaltKey = "WebConsolePasswordSalt";

        private WebAdminConfigKeys() { }
    }
}
