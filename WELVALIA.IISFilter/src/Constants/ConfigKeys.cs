/*
 * Defines the string names of configuration keys, grouped by area into product, computer,
 * Elasticsearch and web admin holder classes. The shared base AlrilixConfigKeys decides whether a
 * key is secured by comparing it with six constants taken from those subclasses. The subclasses
 * have private constructors, so they only carry constants and cannot be created from outside.
 */
using System.Collections.Generic;

namespace WELVALIA.Constants
{
	public abstract class AlrilixConfigKeys
	{
		protected static List<string> _securedKeys = new List<string>();

		/// <summary>
		/// Matching uses ordinal string equality, so case matters: "dbconnectionstring" returns
		/// false. A null key matches none of the constants and returns false. Keys outside the six
		/// listed, such as DbTypeKey or ElasticsearchUserNameKey, are not secured.
		/// </summary>
		public static bool IsSecured(string configKey)
		{
			return
				configKey == ProductConfigKeys.DbConnectionStringKey ||
				configKey == ProductConfigKeys.ProvisioningProxyPasswordKey ||
				configKey == WebAdminConfigKeys.WebConsolePasswordKey ||
				configKey == WebAdminConfigKeys.WebConsolePasswordSaltKey ||
				configKey == ElasticsearchConfigKeys.ElasticsearchUserPasswordKey ||
				configKey == ComputerConfigKeys.AuthenticationServerAccessKey;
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

		private ProductConfigKeys()
		{
		}
	}

	public class ComputerConfigKeys : AlrilixConfigKeys
	{
		public const string IntegrationModeKey = "IntegrationMode";
		public const string AuthenticationServerAccessKey = "AuthenticationServerAccess";
		/// <summary>
		/// The primary address key has no suffix, while the secondary and other keys add _Secondary
		/// and _Other to the same base name.
		/// </summary>
		public const string AuthenticationServerAddressPrimaryKey = "AuthenticationServerAddress";
		public const string AuthenticationServerAddressSecondaryKey = "AuthenticationServerAddress_Secondary";
		public const string AuthenticationServerAddressOtherKey = "AuthenticationServerAddress_Other";

		private ComputerConfigKeys()
		{
		}
	}

	public class ElasticsearchConfigKeys : AlrilixConfigKeys
	{
		public const string ElasticsearchAddressKey = "ElasticsearchAddress";
		public const string ElasticsearchUserNameKey = "ElasticsearchUserName";
		public const string ElasticsearchUserPasswordKey = "ElasticsearchUserPassword";
		public const string ElasticsearchExternalAccessKey = "ElasticsearchExternalAccess";
		public const string ElasticsearchCertificateHashKey = "ElasticsearchCertificateHash";

		private ElasticsearchConfigKeys()
		{
		}
	}

	public class WebAdminConfigKeys : AlrilixConfigKeys
	{
		public const string WebConsoleUserKey = "WebConsoleUser";
		public const string WebConsolePasswordKey = "WebConsolePassword";
		public const string WebConsolePasswordSaltKey = "WebConsolePasswordSalt";

		private WebAdminConfigKeys()
		{
		}
	}
}
