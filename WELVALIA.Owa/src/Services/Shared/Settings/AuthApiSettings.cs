/*
 * Manages the API consumer credential sets and the API on/off flag, both kept as settings under
 * the AuthApi scope of an ISettingsService. The constructor reads the JSON credential list once
 * into memory, and later reads use that in-memory list. Each change (new, rename, remove or
 * replacing the list) serialises the whole list and writes it back under one key. New sets get a
 * generated username and password from a cryptographic random source, plus a default display name
 * that is numbered to avoid clashing with earlier defaults. The enabled flag is read and written
 * through the service on each access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;
using NLog;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Settings
{
    public class AuthApiSettings
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Scope string shared by every get and set here, so both keys live in the same settings
        /// scope.
        /// </summary>
        private static readonly string AuthApiScope = SettingsScope.AuthApi.GetStringValue();

        private const string NewCredentialsBaseName = "New Credentials";
        private const string ConsumerSettingsKey = "api_consumers";
        private const string ApiEnabledKey = "api_enabled";

        private readonly ISettingsService _settings;
        /// <summary>
        /// In-memory copy of the stored credential list: the source for all reads after
        /// construction, written back whole by SaveApiSettings.
        /// </summary>
        private IList<AuthApiConsumerSettings> _consumerSettings;
        /// <summary>
        /// Cryptographic random source used for both generated usernames and passwords.
        /// </summary>
        private readonly RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();

        public AuthApiSettings(ISettingsService settings)
        {
            _settings = settings;

            var settingData = GetSetting(ConsumerSettingsKey);

            // A missing setting leaves an empty list, so NewCredentials later creates the first
            // set with the plain base name.
            if (settingData.HasValue)
            {
                Logger.Trace("AuthApiSettings - Consumer settings loaded, deserialising");
                _consumerSettings = JsonConvert.DeserializeObject<IList<AuthApiConsumerSettings>>(settingData.Value);
            }
            else
            {
                Logger.Trace("AuthApiSettings - No consumer settings found, creating empty list");
                _consumerSettings = new List<AuthApiConsumerSettings>();
            }
        }

        /// <summary>
        /// Replacing the list persists it at once. The getter throws
        /// WelvaliaAuthApiNoCredentialsConfiguredException when the list is null or empty. Changes
        /// made through the returned list reach the store only when a later call saves.
        /// </summary>
        public IList<AuthApiConsumerSettings> ConsumerSettings
        {
            set
            {
                _consumerSettings = value;
                SaveApiSettings();
            }

            get
            {
                if (_consumerSettings == null || _consumerSettings.Count == 0)
                {
                    throw new WelvaliaAuthApiNoCredentialsConfiguredException();
                }

                return _consumerSettings;
            }
        }

        public bool ApiEnabled
        {
            get
            {
                // Missing, empty or unparsable values all read as false. The setter stores
                // bool.ToString text ("True"/"False"), which bool.TryParse reads back.
                var setting = GetSetting(ApiEnabledKey);

                if (setting.HasValue)
                {
                    if (!string.IsNullOrEmpty(setting.Value))
                    {
                        bool value;
                        if (bool.TryParse(setting.Value, out value))
                        {
                            return value;
                        }
                    }
                }

                return false;
            }
            set
            {
                SetSetting(ApiEnabledKey, value.ToString());
            }
        }

        public AuthApiConsumerSettings GetCredentialsByUsername(string username)
        {

            if (_consumerSettings == null || _consumerSettings.Count == 0)
            {
                throw new WelvaliaAuthApiNoCredentialsConfiguredException();
            }

            // An empty or null list throws the no-credentials exception first; otherwise First
            // throws InvalidOperationException when no set has this username.
            return _consumerSettings.First(t => t.ApiUsername == username);
        }

        public void UpdateCredentials(AuthApiConsumerSettings credentials, string name)
        {
            // An unknown username gives index -1, so the indexer throws
            // ArgumentOutOfRangeException, which is logged and not rethrown, and nothing is saved.
            // Only Name changes; username and password stay as stored.
            var found = _consumerSettings.ToList().FindIndex(c => c.ApiUsername == credentials.ApiUsername);

            try
            {
                _consumerSettings[found].Name = name;
                SaveApiSettings();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Logger.ErrorException($"Could not update descriptive name for credential set {name}", ex);
            }
        }

        public AuthApiConsumerSettings NewCredentials()
        {
            // With no sets yet, the first one gets the plain base name without a number.
            if (_consumerSettings == null || _consumerSettings.Count == 0)
            {
                var defaultSettings = new AuthApiConsumerSettings(GenerateApiKey(),
                    GenerateSharedSecret(),
                    NewCredentialsBaseName);
                // Add needs a non-null list, so a null loaded list is replaced by an empty one.
                if (_consumerSettings == null)
                {
                    _consumerSettings = new List<AuthApiConsumerSettings>();
                }
                _consumerSettings.Add(defaultSettings);
                SaveApiSettings();
                return defaultSettings;

            }
            string name = NewCredentialsBaseName;

            // Numbering applies only when some set already has the plain base name. Suffix numbers
            // in use from 0 to 127 are marked in the bit array, and the lowest free number from 2
            // up is chosen. Example: with "New Credentials", "New Credentials (2)" and "New
            // Credentials (4)" present, bits 2 and 4 are set and the new name is "New Credentials
            // (3)".
            if (_consumerSettings.Any(t => t.Name == NewCredentialsBaseName))
            {
                BitArray ba = new BitArray(128);
                int strp = 2;

                foreach (AuthApiConsumerSettings con in _consumerSettings)
                {
                    if (con.Name.Contains("New Credentials ("))
                    {
                        int start = con.Name.IndexOf("(") + 1;
                        int end = con.Name.IndexOf(")", start);
                        short ij;
                        // Names whose bracketed text isn't a number, or is outside the array's
                        // range, are skipped rather than failing.
                        if (end > start && short.TryParse(con.Name.Substring(start, end - start), out ij) && ij >= 0 && ij < ba.Count)
                        {
                            ba[ij] = true;
                        }
                    }
                }

                bool found = false;
                for (int j = 2; j < ba.Count; j++)
                {
                    if (ba[j] == false)
                    {
                        strp = j;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    strp = ba.Count + 1;
                }
                name = "New Credentials (" + strp.ToString() + ")";
            }

            var settings = new AuthApiConsumerSettings(GenerateApiKey(),
                GenerateSharedSecret(),
                name);
            // The getter doesn't throw here, since the empty-list case already returned above.
            ConsumerSettings.Add(settings);
            SaveApiSettings();
            return settings;
        }

        /// <summary>
        /// True when a stored set has the plain base name; this is the same test NewCredentials
        /// uses to decide whether to number the new name.
        /// </summary>
        protected bool BaseNameExists
        {
            get { return _consumerSettings.Any(t => t.Name == NewCredentialsBaseName); }
        }

        public void RemoveCredential(string username)
        {
            // An unknown username gives index -1; RemoveAt then throws
            // ArgumentOutOfRangeException, which is logged, and nothing is saved.
            var found = _consumerSettings.ToList().FindIndex(c => c.ApiUsername == username);

            try
            {
                _consumerSettings.RemoveAt(found);
                SaveApiSettings();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Logger.ErrorException($"Could not delete credentials for username {username}", ex);
            }
        }

        private void SaveApiSettings()
        {
            // Every save replaces all stored sets with the current in-memory list.
            var sSeralizedSettings = JsonConvert.SerializeObject(_consumerSettings);
            Logger.Trace("AuthApiSettings - Saving consumer settings");
            SetSetting(ConsumerSettingsKey, sSeralizedSettings);
        }

        private Option<string> GetSetting(string key)
        {
            // Wraps the service's setting in an Option and maps it to its string Value; callers
            // test HasValue before using it.
            return Option.Create(_settings.GetSetting(AuthApiScope, key)).Map(x => x.Value);
        }

        private void SetSetting(string key, string value)
        {
            _settings.SetSetting(AuthApiScope, key, value);
        }

        private string GenerateSharedSecret()
        {
            // Uses the same character set and length as GenerateApiKey, so username and password
            // both come out as 10 characters of the same form.
            var charSet = "iybndrfgejkmcpqxotuwsza".ToCharArray();

            const int length = 10;

            return GenerateRandomString(charSet, length);
        }

        private string GenerateApiKey()
        {
            var charSet = "iybndrfgejkmcpqxotuwsza".ToCharArray();
            const int length = 10;

            return GenerateRandomString(charSet, length);
        }

        /// <summary>
        /// Builds the string one character per iteration. Three non-zero random bytes are drawn,
        /// the first two are read as a signed 16-bit value, Math.Abs makes that value non-negative,
        /// and the result modulo the charset length picks the index. For example, a value of 261
        /// with a 20-character set picks index 1.
        /// </summary>
        private string GenerateRandomString(char[] charset, int length)
        {

            byte[] bytes = new byte[3];
            string returnValue = "";
            for (var i = 0; i < length; i++)
            {
                _rng.GetNonZeroBytes(bytes);
                int randomInt = Math.Abs(BitConverter.ToInt16(bytes, 0));
                char c = charset[randomInt % charset.Length];
                returnValue = returnValue + c;
            }
            return returnValue;
        }
    }
}
