
namespace WELVALIA.Constants
{
    /// <summary>
    /// Key names for the per-computer configuration, added to the inherited AlrilixConfigKeys names.
    /// </summary>
    public class ComputerConfigKeys : AlrilixConfigKeys
    {
        /* Ingration mode key */
        public const string IntegrationModeKey = "IntegrationMode";
        /* Authentication server access key */
        public const string AuthenticationServerAccessKey = "AuthenticationServerAccess";
        /* Authentication server primary address key */
        public const string AuthenticationServerAddressPrimaryKey = "AuthenticationServerAddress";
        /* Authentication server secondary address key */
        public const string AuthenticationServerAddressSecondaryKey = "AuthenticationServerAddress_Secondary";
        /* Authentication server other addresses key */
        public const string AuthenticationServerAddressOtherKey = "AuthenticationServerAddress_Other";

        /// <summary>
        /// The private constructor blocks instances, so only the constants are used.
        /// </summary>
        private ComputerConfigKeys()
        {
        }
    }
}
