/*
 * Manages the Auth API's list of consumer credentials and its enabled flag, both stored as strings
 * in the AuthApi scope of the settings service. The list is loaded lazily, once, under a lock and
 * then reused in memory; ReloadConsumerSettings forces a fresh read. Each method that changes the
 * list edits the in-memory copy and then writes the whole list back as JSON through
 * SaveApiSettings. New credentials get a random ten-character username and secret, both flags off
 * and a unique "New Credentials" display name.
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
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Services.Shared.Settings
{
    public class ApiSettings
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly string AuthApiScope = ComponentType.AuthApi.GetStringValue();

        private readonly ISettingsService _settings;
        /// <summary>
        /// Null until the first load or assignment. After that it is the same list that every
        /// member reads and changes, until a reload or the setter replaces it.
        /// </summary>
        private IList<ApiConsumerSettings> _consumerSettings;

        public IList<ApiConsumerSettings> ConsumerSettings
        {
            get
            {
                EnsureLoaded();
                // An empty list is treated as missing configuration: the getter throws instead of
                // returning it.
                if (_consumerSettings == null || _consumerSettings.Count == 0)
                {
                    throw new WelvaliaAuthApiNoCredentialsConfiguredException();
                }
                return _consumerSettings;
            }
            set
            {
                // Marking the list as loaded stops a later EnsureLoaded from overwriting the
                // assigned list with stored data. The save then runs outside the lock.
                lock (loadSyncObj)
                {
                    _consumerSettings = value;
                    loaded = true;
                }
                SaveApiSettings();
            }
        }

        /// <summary>
        /// Set by a load or by the setter, and checked under loadSyncObj so that only the first
        /// EnsureLoaded reads from the service.
        /// </summary>
        private bool loaded = false;
        private object loadSyncObj = new object();

        private const string NewCredentialsBaseName = "New Credentials";
        private const string ConsumerSettingsKey = "api_consumers";
        private const string ApiEnabledKey = "api_enabled";

        private readonly RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();

        public ApiSettings(ISettingsService settings)
        {
            _settings = settings;
        }

        private void EnsureLoaded()
        {
            lock (loadSyncObj)
            {
                if (!loaded)
                {
                    ReloadConsumerSettingsInternal();
                }
            }
        }

        /// <summary>
        /// Force-reloads the consumer settings from disk for the Auth API 'ApiSettings' component.
        /// </summary>
        public void ReloadConsumerSettings()
        {
            lock (loadSyncObj)
            {
                ReloadConsumerSettingsInternal();
            }
        }

        /// <summary>
        /// Callers must hold loadSyncObj. A missing key yields an empty list, so ConsumerSettings
        /// and GetCredentialsByUsername will then throw the no-credentials exception.
        /// </summary>
        private void ReloadConsumerSettingsInternal()
        {
            var option = GetSetting(ConsumerSettingsKey);
            if (option.HasValue)
            {
                Logger.Trace("ApiSettings - Consumer settings loaded, deserialising");
                _consumerSettings = JsonConvert.DeserializeObject<IList<ApiConsumerSettings>>(option.Value);
            }
            else
            {
                Logger.Trace("ApiSettings - No consumer settings found, creating empty list");
                _consumerSettings = new List<ApiConsumerSettings>();
            }
            loaded = true;
        }

        public bool ApiEnabled
        {
            get
            {
                // A missing, empty or unparseable value reads as false. The setter stores
                // bool.ToString(), "True" or "False", which bool.TryParse reads back.
                var option = GetSetting(ApiEnabledKey);
                if (option.HasValue && !string.IsNullOrEmpty(option.Value))
                {
                    bool result;
                    if (bool.TryParse(option.Value, out result))
                    {
                        return result;
                    }
                }
                return false;
            }
            set { SetSetting(ApiEnabledKey, value.ToString()); }
        }

        public ApiConsumerSettings GetCredentialsByUsername(string username)
        {
            EnsureLoaded();
            if (_consumerSettings == null || _consumerSettings.Count == 0)
            {
                throw new WelvaliaAuthApiNoCredentialsConfiguredException();
            }
            // The username match is ordinal and case-sensitive. First throws
            // InvalidOperationException if no consumer matches.
            return _consumerSettings.First(t => t.ApiUsername == username);
        }

        public void UpdateCredentials(ApiConsumerSettings credentials, string name)
        {
            EnsureLoaded();
            // For an unknown username FindIndex returns -1, and the catch below handles the
            // resulting ArgumentOutOfRangeException. In that case nothing is saved, and name is
            // used only in the log message.
            var index = _consumerSettings.ToList().FindIndex(c => c.ApiUsername == credentials.ApiUsername);
            try
            {
                _consumerSettings[index] = credentials;
                SaveApiSettings();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Logger.ErrorException(string.Format("Could not update credential set {0}", name), ex);
            }
        }

        #region Helper methods

        /// <summary>
        /// The new entry always starts with both API flags off. An empty list gets the plain base
        /// name. Otherwise, if the base name is taken, numbers already used in names of the form
        /// "New Credentials (n)" are marked and the lowest free number from 2 up is chosen.
        /// Example: with "New Credentials", "New Credentials (2)" and "New Credentials (4)", slots
        /// 2 and 4 are marked, so the new name is "New Credentials (3)".
        /// </summary>
        public ApiConsumerSettings NewCredentials()
        {
            EnsureLoaded();
            if (_consumerSettings == null || _consumerSettings.Count == 0)
            {
                var newCredentials = new ApiConsumerSettings(GenerateApiKey(), GenerateSharedSecret(), NewCredentialsBaseName, false, false);
                _consumerSettings.Add(newCredentials);
                SaveApiSettings();
                return newCredentials;
            }

            var name = NewCredentialsBaseName;
            if (_consumerSettings.Any(t => t.Name == NewCredentialsBaseName))
            {
                var usedNumbersArray = new BitArray(128);
                int newNumber = 2;
                foreach (var credentials in _consumerSettings)
                {
                    if (credentials.Name.Contains(NewCredentialsBaseName + " ("))
                    {
                        var strNumberIndex = credentials.Name[credentials.Name.IndexOf("(") + 1];
                        var usedNumber = Convert.ToInt16(strNumberIndex.ToString());
                        usedNumbersArray[usedNumber] = true;
                    }
                }

                var found = false;
                for (int i = 2; i < usedNumbersArray.Count; i++)
                {
                    if (!usedNumbersArray[i])
                    {
                        newNumber = i;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    newNumber = usedNumbersArray.Count + 1;
                }
                name = NewCredentialsBaseName + " (" + newNumber + ")";

            }
            var newSettings = new ApiConsumerSettings(GenerateApiKey(), GenerateSharedSecret(), name, false, false);
            // This goes through the ConsumerSettings getter, which cannot throw here because the
            // list is non-empty, and adds to the same in-memory list that SaveApiSettings then
            // writes.
            ConsumerSettings.Add(newSettings);
            SaveApiSettings();
            return newSettings;
        }

        public void RemoveCredential(string username)
        {
            EnsureLoaded();
            // An unknown username gives index -1. RemoveAt then throws, the exception is caught
            // and logged, and nothing is saved.
            var index = _consumerSettings.ToList().FindIndex(c => c.ApiUsername == username);
            try
            {
                _consumerSettings.RemoveAt(index);
                SaveApiSettings();
            }
            catch(ArgumentOutOfRangeException ex)
            {
                Logger.ErrorException(string.Format("Could not delete credentials for username {0}", username), ex);
            }
        }
        


        #endregion

        #region Private settings helpers

        private void SaveApiSettings()
        {
            // If the list has never been loaded, it is read first, so saving cannot write out a
            // null list in place of the stored one.
            EnsureLoaded();
            var serializedConsumers = JsonConvert.SerializeObject(_consumerSettings);
            Logger.Trace("ApiSettings - Saving consumer settings");
            SetSetting(ConsumerSettingsKey, serializedConsumers);
        }

        private Option<string> GetSetting(string key)
        {
            return Option.Create(_settings.GetSetting(AuthApiScope, key)).Map(x => x.Value);
        }

        private void SetSetting(string key, string value)
        {
            _settings.SetSetting(AuthApiScope, key, value);
        }

       

        private string GenerateSharedSecret()
        {
            var charset = "iybndrfgejkmcpqxotuwsza".ToCharArray();
            return GenerateRandomString(charset, 10);
        }

        private string GenerateApiKey()
        {
            var charset = "iybndrfgejkmcpqxotuwsza".ToCharArray();
            return GenerateRandomString(charset, 10);
        }

        /// <summary>
        /// Each character comes from the first two of three random non-zero bytes, read as a 16-bit
        /// integer, made non-negative and reduced modulo the charset length. The value cannot be
        /// short.MinValue, because that needs a zero byte. As a result, Math.Abs never overflows.
        /// </summary>
        private string GenerateRandomString(char[] charset, int length)
        {
            var rndByteArray = new byte[3];
            var apiKey = "";
            for (var i = 0; i < length; i++)
            {
                _rng.GetNonZeroBytes(rndByteArray);
                var rndIndex = Math.Abs(BitConverter.ToInt16(rndByteArray, 0));
                var charAtIndex = charset[rndIndex % charset.Length];
                apiKey += charAtIndex;
            }
            return apiKey;
        }

        

        #endregion
    }
}
