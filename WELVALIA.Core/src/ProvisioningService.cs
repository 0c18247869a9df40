/*
 * Provisions a user's mobile-app soft token without interaction. After a license check it draws a
 * random 20-byte secret, wraps it in an HOTP or TOTP credential and a JsonProvisioningToken, and
 * fills the token from mobile-app settings and user data. It then sends the token to the
 * provisioning API with a random ID and salted hashes of the user's id and e-mail. The returned
 * URI is stored on the credential, and the user state gets the soft token, no push credential and
 * the random ID as internal phone number.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Messaging;
using WELVALIA.Core.Notifications;
using WELVALIA.Core.Realms;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Core
{
    public class ProvisioningService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly RandomNumberGenerator Random = new RNGCryptoServiceProvider();

        /// <summary>
        /// Settings key under which SensitiveDataHasher reads, or first creates, the salt used for
        /// every hash sent to the API.
        /// </summary>
        private const string UserDataHashSaltKey = "user_data_hash_salt";

        private readonly WELVALIA.Core.Storage.IStorageProvider _storageProvider;
        private readonly WELVALIA.Core.Messaging.IMessageSender _messageSender;

        private readonly IProvisioningServiceApi _provisioningServiceApi;
        private readonly SensitiveDataHasher _sensitiveDataHasher;

        private readonly LicenseEnforcer _licenseEnforcer;

        public ProvisioningService(
            IProvisioningServiceApi provisioningServiceApi,
            ILicensingService licensingService,
            WELVALIA.Core.Storage.IStorageProvider storageProvider,
            WELVALIA.Core.Messaging.IMessageSender messageSender,
            INotificationManager notificationManager)
        {
            _storageProvider = storageProvider;
            _provisioningServiceApi = provisioningServiceApi;
            _messageSender = messageSender;
            // The hasher reads settings only on its first hash, so constructing it here does not
            // load or create the salt.
            _sensitiveDataHasher = new SensitiveDataHasher(_storageProvider.Get().settingsProvider, UserDataHashSaltKey);

            _licenseEnforcer = new LicenseEnforcer(licensingService, notificationManager);
        }

        private string GetRealmName(WELVALIAUserState user)
        {
            // Fallback realm name kept when loading the realm fails; the error is only logged, so
            // provisioning continues with this value in the token.
            var fullName = "<unknown>";
            try
            {
                fullName = CoreRealmUtils.ToUserRealm(_storageProvider.Get().realmStorage.LoadRealm(user.Realm, false)).FullName;
            }
            catch (Exception ex)
            {
                Logger.Error("Unable to extract realm name for user {0}: {1}", user.AD.Username, ex.Message);
            }

            return fullName;
        }
        /// <summary>
        /// Provision a user without the two-factor dialog. The user will then be able to authenticate on a specific login
        /// screen using automated provisioning.
        /// </summary>
        /// <param name="user">Validated user (username and password already checked) to provision.</param>
        /// <param name="tokenType">Type of token to provision.</param>
        /// <returns>The dynamically generated provisioning URI.</returns>
        public string ProvisionUnassisted(WELVALIAUserState user, TokenTypes tokenType)
        {
            // Runs before any secret is generated or user state is touched, so the offline-license
            // case leaves the user unchanged.
            if (!_licenseEnforcer.LicenseNotOffline())
            {
                Logger.Trace("Skipping unassisted provisioning because of offline activation.");
                throw new WelvaliaLicenseOfflineException();
            }

            Logger.Debug("Performing an unassisted provisioning for user \"{0}\"", LogStrings.UserAndRealm(user.AD.Username, user.Realm));

            // Random uppercase GUID, passed to the API as the first argument and later stored as
            // the user's InternalPhoneNumber.
            var id = GenerateRandomGuidForPhoneNumber();

            Logger.Debug("Using mobile phone number: \"{0}\"", id);
            Logger.Debug("Using e-mail address: \"{0}\"", user.AD.Email);

            // 20 random bytes from the shared cryptographic generator become the shared secret for
            // either token type.
            var secretKey = new Byte[20];
            Random.GetBytes(secretKey);

            SoftTokenSecurityCredentialBase softTokenCredential = null;
            JsonProvisioningToken token = null;
            switch (tokenType)
            {
                case TokenTypes.HOTP:
                    // Event-based credential starts at counter 0, and the token seed carries that
                    // same counter in front of the secret.
                    var eventBasedCredential = new SoftTokenSecurityCredential_EventBased(secretKey, 0, null, false);
                    token = new JsonProvisioningToken(eventBasedCredential.SharedSecret, eventBasedCredential.Counter);
                    softTokenCredential = eventBasedCredential;
                    break;

                case TokenTypes.TOTP:
                    // Time-based credential with a 30-second interval; its seed uses counter 0,
                    // and TimeStep is written with invariant culture, giving "30".
                    var timeBasedCredential = new SoftTokenSecurityCredential_TimeBased(secretKey, 30, 0, null, false);
                    token = new JsonProvisioningToken(timeBasedCredential.SharedSecret, 0)
                    {
                        TimeStep = timeBasedCredential.TimeIntervalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    };
                    softTokenCredential = timeBasedCredential;
                    break;

                default:
                    // Any other token type throws here, before the API call and before any change
                    // to the user.
                    throw new Exception("Unsupported token type: " + tokenType);
            }

            var settingNames = new System.Collections.Generic.List<string>
            {
                "MobileAppTokenName", 
                "MobileAppPinEnforced", 
                "MobileAppIpConfirmationEnforced",
                "MobileAppBiometricsAllowed"
            };
            var settings = (new CoreSettingsAccess(_storageProvider.Get().settingsProvider, null)).GetSpecificSettings(settingNames, true);
            token.AutoLength = "6";
            token.NewToken = "id_" + user.AD.Guid;
            token.Version = "3";
            token.Type = "OATH";
            token.TokenName = settings.MobileAppTokenName;
            // PIN enforcement maps to a minimum PIN length of 4, otherwise 0; biometrics is
            // compared with true, so an unset value yields "false".
            token.MinPINLength = settings.MobileAppPinEnforced.Value ? "4" : "0";
            token.BiometricsAllowed = settings.MobileAppBiometricsAllowed == true ? "true" : "false";
            token.CheckIP = settings.MobileAppIpConfirmationEnforced.Value ? "true" : "false";
            token.Realm = GetRealmName(user);
            token.Username = user.AD.Username;
            
            var joiner = new Utilities.StringJoin('@', '\\');
            // The joined username and realm text is hashed below, so the API receives only its
            // salted digest.
            var provisioningIdRaw = joiner.Join(user.AD.Username, user.Realm.Text);
            
            // The e-mail goes through HashData, so a null or empty address is passed on unchanged
            // rather than hashed.
            var provisioningUri = _provisioningServiceApi.Provision(
                id, 
                _sensitiveDataHasher.HashData(provisioningIdRaw), 
                _sensitiveDataHasher.HashData(user.AD.Email), 
                JsonProvisioningToken.CreateJsonToken(token));

            // The credential and user are updated only after Provision returns, so a failing API
            // call leaves the user state as it was.
            softTokenCredential.ProvisioningUrl = provisioningUri;

            user.ProvisionedWithCompleteId = true;
            user.Credentials.SoftToken = Option.Create(softTokenCredential);
            user.Credentials.Push = new None<PushSecurityCredential>();

            user.InternalPhoneNumber = id;

            Logger.Info("User \"{0}\" was provisioned for mobile app", LogStrings.UserAndRealm(user.AD.Username, user.Realm));
            return provisioningUri;
        }

        private static string GenerateRandomGuidForPhoneNumber()
        {
            // Format "D" gives the hyphenated 36-character form, e.g. 8-4-4-4-12 hex digits,
            // uppercased.
            return Guid.NewGuid().ToString("D").ToUpperInvariant();
        }
    }
}
