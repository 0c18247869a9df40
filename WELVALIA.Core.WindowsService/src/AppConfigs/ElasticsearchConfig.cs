/*
 * Reads Elasticsearch connection settings from the computer config file and clears them again.
 * Every read goes through GetAppConfigValue, which builds a new AppConfig for the file on each
 * call, so each property returns what the file holds at that moment rather than a cached value.
 * The password is also passed through DecryptKeyIfNeeded. DeleteOneTimeValues writes empty strings
 * for the five Elasticsearch keys and saves; after that ElasticsearchSettingsExists reports false,
 * because it treats empty and missing values alike.
 */
using WELVALIA.Constants;
using WELVALIA.Utilities;
using NLog;
using System;

namespace WELVALIA.Core.WindowsService.AppConfigs
{
    class ElasticsearchConfig
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns the stored value for key, or defaultValue when GetOrNull yields null; a key
        /// stored as an empty string comes back empty, not as the default.
        /// </summary>
        private static string GetAppConfigValue(string key, string defaultValue)
        {
            var appConfig = new AppConfig(WELVALIAConstants.ComputerConfigFile, false);
            if (appConfig == null)
            {
                var message = "Could not load computer config file";
                Logger.Error(message);
                throw new Exception(message);
            }
            var retVal = appConfig.GetOrNull(key);
            return retVal ?? defaultValue;
        }

        /// <summary>
        /// Deletes the elasticsearch computer config values used when the app container is started up.
        /// </summary>
        public static void DeleteOneTimeValues()
        {
            var appConfig = new AppConfig(WELVALIAConstants.ComputerConfigFile, false);
            if (appConfig == null)
            {
                var message = "Could not load computer config file";
                Logger.Error(message);
                throw new Exception(message);
            }
            
            // Keys are blanked with empty strings rather than removed; readers treat an empty
            // value the same as a missing one.
            appConfig.Set("ElasticsearchAddress", string.Empty);
            appConfig.Set("ElasticsearchUserPassword", string.Empty);
            appConfig.Set("ElasticsearchCertificateHash", string.Empty);
            appConfig.Set("ElasticsearchUserName", string.Empty);
            appConfig.Set("ElasticsearchExternalAccess", string.Empty);
            appConfig.Save();
        }

        public static bool ElasticsearchSettingsExists()
        {
            // True when at least one of the five keys holds a non-empty value; a null default
            // keeps missing keys false. Evaluation stops at the first hit, and each check loads
            // the config file again.
            return !string.IsNullOrEmpty(GetAppConfigValue("ElasticsearchUserPassword", null))
                || !string.IsNullOrEmpty(GetAppConfigValue("ElasticsearchUserName", null))
                || !string.IsNullOrEmpty(GetAppConfigValue("ElasticsearchAddress", null))
                || !string.IsNullOrEmpty(GetAppConfigValue("ElasticsearchCertificateHash", null))
                || !string.IsNullOrEmpty(GetAppConfigValue("ElasticsearchExternalAccess", null));
        }
        
        public static string ElasticsearchAddress => GetAppConfigValue("ElasticsearchAddress", "");

        public static string ElasticsearchUserName => GetAppConfigValue("ElasticsearchUserName", "");

        public static string ElasticsearchUserPassword => DecryptKeyIfNeeded("ElasticsearchUserPassword", GetAppConfigValue("ElasticsearchUserPassword", ""));

        public static string ElasticsearchCertificateHash => GetAppConfigValue("ElasticsearchCertificateHash", "");

        private static string DecryptKeyIfNeeded(string key, string value)
        {

            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Whether a value is decrypted depends only on AlrilixConfigKeys marking the key as
            // secured, not on the stored value. A plain value stored under a secured key is passed
            // to decryption anyway.
            if (AlrilixConfigKeys.IsSecured(key))
            {
                return CryptoHelper.DecryptStringFromStringWithIV_Aes(value);
            }
            else
            {
                return value;
            }
        }
    }
}
