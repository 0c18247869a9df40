/*
 * Decides whether a configuration key holds a secret value, by exact, case-sensitive comparison
 * with fixed key names.
 */
using System.Collections.Generic;

namespace WELVALIA.Constants
{
    public abstract class AlrilixConfigKeys
    {
        protected static List<string> _securedKeys = new List<string>();

        public static bool IsSecured(string configKey)
        {
            // Six fixed names count as secured; any other key, including null, returns false.
            return configKey == "DbConnectionString" ||
                   configKey == "ProvisioningProxyPassword" ||
                   configKey == "WebConsolePassword" ||
                   configKey == "WebConsolePasswordSalt" ||
                   configKey == "ElasticsearchUserPassword" ||
                   configKey == "AuthenticationServerAccess"
                    ;
        }
    }
}
