/*
 * Persists the Thrift provisioning server identity as two core settings in the AuthApi scope: the
 * API key and the shared secret. Load reports None unless both values are non-empty, so a
 * half-written or cleared pair reads as no identity. Clear writes null to both values.
 */
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.Thrift
{
    /// <summary>
    /// Stores the API key and shared secret as two values in the AuthApi settings section.
    /// </summary>
    public class SettingsThriftCredentialStorage : IThriftProvisionServiceCredentialStorage
    {
        private const string ApiKey = "ApiKey";
        private const string SharedSecret = "SharedSecret";
        private readonly Settings.ISettingsProvider _settingsStorage;

        public SettingsThriftCredentialStorage(Settings.ISettingsProvider settingsStorage)
        {
            _settingsStorage = settingsStorage;
        }

        public void Save(ServerIdentity serverIdentity)
        {
            // The two writes are separate calls, so if the second fails only the key is stored,
            // and Load then returns None.
            _settingsStorage.SetCoreSetting(SettingsScope.AuthApi.GetStringValue(), ApiKey, serverIdentity.ApiKey);
            _settingsStorage.SetCoreSetting(SettingsScope.AuthApi.GetStringValue(), SharedSecret, serverIdentity.SharedSecret);
        }

        public Option<ServerIdentity> Load()
        {
            var apiKey = _settingsStorage.GetCoreSetting(SettingsScope.AuthApi.GetStringValue(), ApiKey);
            var sharedSecret = _settingsStorage.GetCoreSetting(SettingsScope.AuthApi.GetStringValue(), SharedSecret);

            // An empty string counts as missing, just like null.
            if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(sharedSecret))
            {
                return new None<ServerIdentity>();
            }

            return new Some<ServerIdentity>(new ServerIdentity {SharedSecret = sharedSecret, ApiKey = apiKey});
        }

        public void Clear()
        {
            _settingsStorage.SetCoreSetting(SettingsScope.AuthApi.GetStringValue(), ApiKey, null);
            _settingsStorage.SetCoreSetting(SettingsScope.AuthApi.GetStringValue(), SharedSecret, null);
        }
    }
}
