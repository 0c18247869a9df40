/*
 * Builds the offline FIDO package for one user and origin. It loads the user from storage
 * (throwing if absent) and reads the global FIDO settings. It then keeps only the user's FIDO
 * credentials registered for the given origin and bundles them with those settings and a metadata
 * service access token.
 */
using System;
using WELVALIA.Core.Fido;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Offline
{
    public class OfflineFidoGenerator : IOfflineFidoGenerator
    {
        private readonly IStorageProvider _storageProvider;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public OfflineFidoGenerator(IStorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        /// <summary>
        /// Returns null when the user has no enabled FIDO credentials or none registered for this
        /// origin; a missing user throws WelvaliaUserNotFoundException.
        /// </summary>
        public OfflineFido GenerateAll(RealmKey realm, string username, string origin)
        {
            var realStorage = _storageProvider.Get();
            var user = realStorage.userStorage.GetUser(realm, username).GetOrElseThrow<WELVALIA.Services.Interfaces.Exceptions.WelvaliaUserNotFoundException>();

            // The global settings are read before the credential checks, so they are fetched even
            // on calls that end up returning null.
            var coreSettings = new SettingsAccess.CoreSettingsAccess(realStorage.settingsProvider, null);
            var globalSettings = coreSettings.GetFIDO(null);

            // All three conditions must hold. The HasValue test guards the Value access, and the
            // count test rules out an empty credential list.
            if (user.EnabledCredentials.FIDO
                && user.Credentials.FIDO.HasValue
                && user.Credentials.FIDO.Value.Credentials.Count > 0)
            {
                // Credentials with a null Origin are skipped. The match uses string.Equals, which
                // is ordinal and case-sensitive, so origins must agree exactly.
                var relevantCredentials = user.Credentials.FIDO.Value.Credentials.FindAll(c => c.Origin != null && c.Origin.Equals(origin));

                if (relevantCredentials.Count > 0)
                {
                    // The metadata service access token is requested only once at least one
                    // credential has matched.
                    var offlineData = new OfflineFido
                    {
                        Credentials = relevantCredentials,
                        GlobalSettings = globalSettings,
                        Origin = origin,
                        MetadataServiceAccessToken = FidoProxy.GetFidoMetadataServiceAccessToken()
                    };

                    return offlineData;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
