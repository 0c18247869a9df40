
namespace WELVALIA.Constants
{
    /// <summary>
    /// Only holds key names. The `new` members hide base constants of the same name, so which value
    /// a reference gets depends on the class name written at the call site.
    /// </summary>
    public class ProductConfigKeys : AlrilixConfigKeys
    {
        /* HTTP port for ALRILIX service */
        public new const string AlrilixServicePortKey = "AlrilixServicePort";
        /* HTTP port for ALRILIX authentication API */
        public new const string AlrilixAuthApiServicePortKey = "AlrilixAuthApiServicePort";

        /* Storage type that ALRILIX service uses */
        public const string DbTypeKey = "DbType";

        /* Connection string to an implicit storage / database that ALRILIX service uses */
        public const string DbConnectionStringKey = "DbConnectionString";

        /* Radius port that ALRILIX service listens on */
        public const string RadiusListenPortKey = "RadiusListenPort";

        /* Whether ALRILIX is operationg with provisioning server throug proxy */
        public const string ProvisioningProxyEnabledKey = "ProvisioningProxyEnabled";

        /* Provisioning proxy server, if it exists */
        public const string ProvisioningProxyServerKey = "ProvisioningProxyServer";

        /* Provisioning proxy server port, if it exists */
        public const string ProvisioningProxyPortKey = "ProvisioningProxyPort";

        /* Provisioning proxy user, if it exists */
        public const string ProvisioningProxyUserKey = "ProvisioningProxyUser";

        /* Provocuoning proxy user password, if it exists */
        public const string ProvisioningProxyPasswordKey = "ProvisioningProxyPassword";

        /// <summary>
        /// The private constructor blocks instances, so the class is used only through its
        /// constants.
        /// </summary>
        private ProductConfigKeys()
        {
        }
    }
}
