/*
 * Maps a component type string to a fixed LocalMachine registry key and reports whether that key
 * exists.
 */
using System;
using WELVALIA.Constants;
using WELVALIA.Utilities.NET4.Reg;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Util {
    public static class CPRegistryUtil {
        /// <summary>
        /// A credential provider is registered when its class key exists.
        /// </summary>
        public static bool CredentialProviderRegistered(string componentType) {
            // The match is exact and case-sensitive: "RDP" or "Windows_Login" throws like any
            // unknown type. Callers must pass the lower-case names, such as "windows_login", which
            // CpProxyService also uses.
            switch (componentType) {
                case "rdp": return RegistryHelper.RegKeyExists(RegistryScope.LocalMachine, WindowsLocalCPRegConstants.RDPCredentialProviderKey);
                case "windows_login": return RegistryHelper.RegKeyExists(RegistryScope.LocalMachine, WindowsLocalCPRegConstants.WindowsLocalCredentialProviderKey);
                default: throw new Exception("Unknown component type: " + componentType);
            }
        }
    }
}
