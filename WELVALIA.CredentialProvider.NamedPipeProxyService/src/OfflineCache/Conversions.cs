using System;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache {
    /// <summary>
    /// Keys of the offline cache: the user with the key of their realm, and the credential provider
    /// type of a component type.
    /// </summary>
    public static class Conversions {
        public static UserKey ToUserKey(this UserAndRealm user) {
            return new UserKey { Realm = RealmUtils.ExtractRealmKey(user.Realm), UserName = user.UserName };
        }

        public static CredentialProviderType ToCredentialProviderType(this string componentType) {
            switch (componentType) {
                case "rdp": return CredentialProviderType.RDP;
                case "windows_login": return CredentialProviderType.Local;
                default: throw new Exception("Unknown component type: " + componentType);
            }
        }
    }
}
