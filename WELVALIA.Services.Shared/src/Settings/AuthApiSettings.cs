/*
 * Keeps the auth API's consumer credentials and its enabled flag in the settings service, all
 * under the AuthApi component scope. The constructor loads the credential list once from a JSON
 * setting into memory. The methods that change the list then write the whole list back as JSON
 * through SaveApiSettings. The enabled flag is not cached: it is read and parsed from the settings
 * service on each access. New credentials get a random ten-letter key and secret and a descriptive
 * name that does not clash with the existing ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using Newtonsoft.Json;
using NLog;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Services.Shared.Settings
{
    public class AuthApiSettings
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Every key this class reads or writes is stored under this one scope.
        /// </summary>
        private static readonly string AuthApiScope = StringEnums.GetStringValue(ComponentType.AuthApi);
        private const string NewCredentialsBaseName = "New Credentials";
        private const string ConsumerSettingsKey = "api_consumers";
        private const string ApiEnabledKey = "api_enabled";

        private readonly ISettingsService _settings;
        private IList<AuthApiConsumerSettings> _consumerSettings;
        private readonly RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();

        /// <summary>
        /// The getter throws when the list is null or empty. The setter replaces the whole list and
        /// persists it at once.
        /// </summary>
        public IList<AuthApiConsumerSettings> ConsumerSettings
        {
            get
            {
                if (_consumerSettings == null || _consumerSettings.Count == 0) throw new WelvaliaAuthApiNoCredentialsConfiguredException();
                return _consumerSettings;
            }
            set
            {
                _consumerSettings = value;
                SaveApiSettings();
            }
        }
        
        public AuthApiSettings(ISettingsService settings)
        {
            _settings = settings;

            // This is the only read of the stored list. Later changes made elsewhere in the
            // settings store are not seen by this instance.
            var consumerSettings = GetSetting(ConsumerSettingsKey);

            if (consumerSettings.HasValue)
            {
                Logger.Trace("AuthApiSettings - Consumer settings loaded, deserialising");
                _consumerSettings = JsonConvert.DeserializeObject<IList<AuthApiConsumerSettings>>(consumerSettings.Value);
            }
            else
            {
                Logger.Trace("AuthApiSettings - No consumer settings found, creating empty list");
                _consumerSettings = new List<AuthApiConsumerSettings>();    
            }
        }

        public bool ApiEnabled
        {

            // A missing, empty or unparsable value reads as false. The setter stores
            // bool.ToString() text ("True" or "False"), which Boolean.TryParse accepts.
            get
            {
                var apiEnabled = GetSetting(ApiEnabledKey);
                bool enabled;

                if (apiEnabled.HasValue && !string.IsNullOrEmpty(apiEnabled.Value) && Boolean.TryParse(apiEnabled.Value, out enabled))
                {
                    return enabled;
                }

                return false;
            }
            set
            {
                SetSetting(ApiEnabledKey, value.ToString());
            }
        }

        /// <summary>
        /// Gets the credentials for the given username.
        /// </summary>
        /// <param name="username">The username we wish to retrieve the credentials for.</param>
        /// <returns></returns>
        public AuthApiConsumerSettings GetCredentialsByUsername(string username)
        {
            if (_consumerSettings == null || _consumerSettings.Count == 0)
                throw new WelvaliaAuthApiNoCredentialsConfiguredException();

            // First throws InvalidOperationException when no entry has this username.
            return _consumerSettings.First(t => t.ApiUsername == username);
        }

        /// <summary>
        /// Updates credentials for a given setting
        /// </summary>
        /// <param name="credentials">The credentials to update</param>
        public void UpdateCredentials(AuthApiConsumerSettings credentials, string name)
        {
            // FindIndex gives -1 when no username matches. The indexer then throws
            // ArgumentOutOfRangeException, which the catch logs, so nothing is saved.
            var index = _consumerSettings.ToList().FindIndex(c => c.ApiUsername == credentials.ApiUsername);

            try
            {
                _consumerSettings[index].Name = name;
                SaveApiSettings();
            }
            catch (ArgumentOutOfRangeException e)
            {
                Logger.ErrorException(string.Format("Could not update descriptive name for credential set {0}", name), e);
            }
        }

        /// <summary>
        /// Generates a new set of credentials based on the base name,
        /// </summary>
        /// <returns>The newly generated credentials</returns>
        public AuthApiConsumerSettings NewCredentials()
        {
            // With no credentials yet, the plain base name is free, so the numbering scan is
            // skipped.
            if (_consumerSettings == null || _consumerSettings.Count == 0)
            {
                var newCredentials = new AuthApiConsumerSettings(
                    GenerateApiKey(),
                    GenerateSharedSecret(),
                    NewCredentialsBaseName);
                if (_consumerSettings == null)
                    _consumerSettings = new List<AuthApiConsumerSettings>();
                _consumerSettings.Add(newCredentials);
                SaveApiSettings();

                return newCredentials;
            }

            var name = NewCredentialsBaseName;

            //only do this expensive check if the base name
            //already exists in the settings.
            if (_consumerSettings.Any(t => t.Name == NewCredentialsBaseName))
            {
                // Marks numbers 0 to 127 that appear as "New Credentials (n)". Numbers outside
                // that range or not parsable are ignored.
                var used = new BitArray(128);

                foreach(var set in _consumerSettings)
                {
                    if (set.Name.Contains("New Credentials ("))
                    {
                        var start = set.Name.IndexOf("New Credentials (") + "New Credentials (".Length;
                        var end = set.Name.IndexOf(")", start);
                        int usedNumber;
                        if (end > start && int.TryParse(set.Name.Substring(start, end - start), out usedNumber) && usedNumber >= 0 && usedNumber < used.Count)
                            used[usedNumber] = true;
                    }
                }

                var number = 2;
                var found = false;

                // Takes the smallest free number from 2 up. With "New Credentials", "New
                // Credentials (2)" and "New Credentials (4)", used[2] and used[4] are set, so the
                // name becomes "New Credentials (3)".
                for(var i = 2; i < used.Count; i++)
                {
                    if(!used[i])
                    {
                        number = i;
                        found = true;
                        break;
                    }
                }

                // When every number from 2 to 127 is taken, the number is used.Count + 1, which is
                // 129.
                if (!found)
                    number = used.Count + 1;

                name = "New Credentials (" + number + ")";
            }

            var cred = new AuthApiConsumerSettings(GenerateApiKey(), GenerateSharedSecret(), name);
            // The getter does not throw here, because this path is only reached with a non-empty
            // list.
            ConsumerSettings.Add(cred);
            SaveApiSettings();
            return cred;
        }

        protected bool BaseNameExists
        {
            get { return _consumerSettings.Any(t => t.Name == NewCredentialsBaseName); }
        }

        /// <summary>
        /// Removes a credential from the system.
        /// </summary>
        /// <param name="username"></param>
        public void RemoveCredential(string username)
        {
            // As in UpdateCredentials, an unknown username gives index -1. RemoveAt then throws
            // ArgumentOutOfRangeException, which is logged, and nothing is saved.
            var index = _consumerSettings.ToList().FindIndex(c => c.ApiUsername == username);

            try
            {
                _consumerSettings.RemoveAt(index);
                SaveApiSettings();
            }
            catch (ArgumentOutOfRangeException e)
            {
                Logger.ErrorException(string.Format("Could not delete credentials for username {0}", username), e);
            }
        }

        /// <summary>
        /// Serialises the entire in-memory list, so the stored JSON mirrors it after each change
        /// that calls this.
        /// </summary>
        private void SaveApiSettings()
        {
            var serialised = JsonConvert.SerializeObject(_consumerSettings);
            Logger.Trace("AuthApiSettings - Saving consumer settings");
            SetSetting(ConsumerSettingsKey, serialised);
        }

        /// <summary>
        /// Callers test HasValue to tell a stored value from a missing one.
        /// </summary>
        private Option<string> GetSetting(string key)
        {
            return Option
                .Create(_settings.GetSetting(AuthApiScope, key))
                .Map(x => x.Value);
        }

        private void SetSetting(string key, string value)
        {
            _settings.SetSetting(AuthApiScope, key, value);
        }

        /// <summary>
        /// The key and the secret are made the same way: ten characters drawn from the same
        /// 23-letter set.
        /// </summary>
        private string GenerateSharedSecret()
        {
            var City_charset = "iybndrfgejkmcpqxotuwsza".ToCharArray();
            return GenerateRandomString(City_charset, 10);
        }

        private string GenerateApiKey()
        {
            var City_charset = "iybndrfgejkmcpqxotuwsza".ToCharArray();
            return GenerateRandomString(City_charset, 10);
        }

        private string GenerateRandomString(char[] charset, int length)
        {
            // Only the first two bytes are read for each character.
            var data = new byte[1 * 3];

            var city = "";

            for (var i2 = 0; i2 < length; i2++)
            {
                // GetNonZeroBytes means the low byte is never 0. So the Int16 is never
                // short.MinValue, and Math.Abs cannot overflow.
                _rng.GetNonZeroBytes(data);

                // The index is the absolute value modulo 23. For bytes 0x05, 0x01 the Int16 is
                // 261, and 261 % 23 = 8, which picks 'e'.
                var rnd2 = Math.Abs(BitConverter.ToInt16(data, 0));
                Char city_nextChar = charset[rnd2 % charset.Length];

                city += city_nextChar;
            }

            return city;
        }
    }
}
