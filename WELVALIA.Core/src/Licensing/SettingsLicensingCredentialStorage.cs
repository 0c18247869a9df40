/*
 * Reads and writes two sets of licensing credentials through the settings provider of the storage
 * provider. The API key and shared secret are kept as two separate plain settings. The license
 * identity is kept as one JSON string. Each load returns Some only when the stored text is
 * non-empty and None otherwise, so callers branch on the Option instead of checking strings. The
 * two sets are independent: saving or clearing one leaves the other's settings untouched.
 */
using System;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Licensing
{
    /// <summary>
    /// Keeps licensing credentials in the Licensing settings scope. The log lines record only
    /// whether values are present, never the values.
    /// </summary>
    public class SettingsLicensingCredentialStorage : ILicensingServiceCredentialStorage
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// These constants are the setting names used in the Licensing scope by save, load and
        /// clear alike. Renaming one changes which stored setting is read, so earlier saved values
        /// would then load as None.
        /// </summary>
        private const string ApiKey = "ApiKey";
        private const string SharedSecret = "SharedSecret";
        private const string LicenseIdentity = "LicenseIdentity";
        /// <summary>
        /// Get() is called again for every setting access instead of being cached, so each read or
        /// write uses whatever settings provider the storage provider returns at that moment.
        /// </summary>
        private readonly IStorageProvider _storageProvider;

        public SettingsLicensingCredentialStorage(IStorageProvider provider)
        {
            _storageProvider = provider;
        }

        public void Save_Provisioning(ServerIdentity serverIdentity)
        {
            // Nothing is validated before writing, so an empty key or secret is still stored.
            // Load_Provisioning will then return None for the pair.
            Logger.Info("Saving provisioning: {0}, {1}", !String.IsNullOrEmpty(serverIdentity.ApiKey), !String.IsNullOrEmpty(serverIdentity.SharedSecret));

            _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), ApiKey, serverIdentity.ApiKey);
            _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), SharedSecret, serverIdentity.SharedSecret);
        }

        public Option<ServerIdentity> Load_Provisioning()
        {
            var apiKey = _storageProvider.Get().settingsProvider.GetCoreSetting(SettingsScope.Licensing.GetStringValue(), ApiKey);
            var sharedSecret = _storageProvider.Get().settingsProvider.GetCoreSetting(SettingsScope.Licensing.GetStringValue(), SharedSecret);

            // Both the key and the secret are required. Having only one counts as not provisioned.
            if (String.IsNullOrEmpty(apiKey) || String.IsNullOrEmpty(sharedSecret))
            {
                Logger.Trace("Provisioning settings missing");

                return new None<ServerIdentity>();
            }

            return new Some<ServerIdentity>(new ServerIdentity
            {
                SharedSecret = sharedSecret,
                ApiKey = apiKey
            });
        }

        public void Clear_Provisioning()
        {
            Logger.Info("Clearing provisioning");

            _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), ApiKey, null);
            _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), SharedSecret, null);
            // Clearing provisioning also removes the newLicensing flag, which Save_Provisioning
            // does not set.
            _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), "newLicensing", null);
        }

        public void Save_ECP(LicenseIdentity licenseIdentity)
        {
            Logger.Info("Saving ECP: {0}", licenseIdentity != null);

            // A null identity is stored as the JSON text "null", which Load_ECP treats as present.
            _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), LicenseIdentity, JsonConvert.SerializeObject(licenseIdentity));
        }

        public Option<LicenseIdentity> Load_ECP()
        {
            var licenseIdentityString = _storageProvider.Get().settingsProvider.GetCoreSetting(SettingsScope.Licensing.GetStringValue(), LicenseIdentity);

            if (String.IsNullOrEmpty(licenseIdentityString))
            {
                Logger.Trace("ECP settings missing");

                return new None<LicenseIdentity>();
            }

            // DeserializeObject throws when the stored text is not valid JSON for LicenseIdentity.
            // Stored text of "null" gives a Some that wraps a null identity.
            return new Some<LicenseIdentity>(JsonConvert.DeserializeObject<LicenseIdentity>(licenseIdentityString));
        }

        public void Clear_ECP()
        {
            Logger.Info("Clearing ECP");

            // Only the identity setting is cleared. The API key, the shared secret and the
            // newLicensing flag stay as they are.
            _storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), LicenseIdentity, null);
        }
    }
}
