namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Util {
    /// <summary>
    /// Only the local logon (windows_login) has a global config and an offline cache.
    /// </summary>
    public static class ComponentTypeUtils {
        public static bool SupportsGlobalConfig(string componentType) {
            return componentType == "windows_login";
        }

        public static bool SupportsOfflineCache(string componentType) {
            return componentType == "windows_login";
        }
    }
}
