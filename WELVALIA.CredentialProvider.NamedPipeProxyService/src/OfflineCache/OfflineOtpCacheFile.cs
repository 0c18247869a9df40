/*
 * Persists the offline cache as JSON through EncryptedProtectedFile, which can encrypt and protect
 * the file, and keeps a temporary sibling file so that an interrupted save can be recovered. Load
 * tries the main file first and then the temporary one, and returns the first that parses. Save
 * writes the temporary file, deletes the main one and renames the temporary file into its place.
 * When loaded data has DefaultConfigurationAllowed set, strict default settings for the Local
 * provider type are added and the flag is cleared in memory.
 */
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities.NET4.FileSystem;
using Newtonsoft.Json;
using NLog;
using System;
using System.IO;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    class OfflineOtpCacheFile
    {
        readonly string _fileName;
        readonly string _tmpFileName;
        bool _encryptFile;
        bool _protectFile;

        public OfflineOtpCacheFile(String fileName, String tmpExtension, bool encryptFile, bool protectFile)
        {
            _fileName = fileName;
            // The temporary path is the main path with the extension appended, for example
            // "cache.json" with ".tmp" gives "cache.json.tmp".
            _tmpFileName = fileName + tmpExtension;
            _encryptFile = encryptFile;
            _protectFile = protectFile;
        }

        /// <summary>
        /// Loads the cache file, falling back to its temporary file. Throws the first read error if neither
        /// could be loaded, returns null if neither exists.
        /// </summary>
        /// <returns></returns>
        internal CacheData Load()
        {
            Logger.Debug("Initializing offline cache");

            // The main file comes first; the temporary file is only a fallback, used when a save
            // stopped after deleting the main file.
            var files = new[] { _fileName, _tmpFileName };
            Exception lastException = null;

            string json;

            foreach (var file in files) {
                if (File.Exists(file)) {
                    try {
                        Logger.Trace("Loading cache from: {0}", file);
                        json = EncryptedProtectedFile.Load(file, _encryptFile, _protectFile);

                        return DeserializeCacheData(json);
                    } catch (Exception e) {
                        Logger.Debug("Unable to read file: {0}", file);
                        Logger.Debug(e, "Unable to read file.");
                        // Only the first failure is kept, so if the main file is corrupt and the
                        // temporary file is also unreadable, the main file's error is the one
                        // thrown.
                        lastException = lastException ?? e;
                        continue;
                    }
                } else {
                    Logger.Debug("Cache file {0} was not found", file);
                }
            }

            //not yet returned with cachedata instance
            if (lastException != null) {
                throw lastException;
            }

            return null; //empty cache
        }

        internal void Save(CacheData data)
        {
            // If the process stops after the old file is deleted but before the rename, only the
            // temporary file is left, and Load falls back to it.
            string json = JsonConvert.SerializeObject(data, Formatting.Indented);

            // save into temporary file
            EncryptedProtectedFile.Save(_tmpFileName, json, _encryptFile, _protectFile);

            //delete old file
            File.Delete(_fileName);

            //rename temporary file on current one
            File.Move(_tmpFileName, _fileName);
        }

        CacheData DeserializeCacheData(string json)
        {
            // JSON properties with no matching member are ignored, so a file that carries extra
            // fields still loads.
            var cacheData = JsonConvert.DeserializeObject<CacheData>(json, new JsonSerializerSettings() { MissingMemberHandling = MissingMemberHandling.Ignore });

            // The flag is cleared only in memory; the defaults are applied again on every load
            // until this data is saved back.
            if (cacheData.DefaultConfigurationAllowed) {
                Logger.Info("Initializing cache with default configuration");
                CreateDefaultConfig(cacheData);
                cacheData.DefaultConfigurationAllowed = false;
            }

            return cacheData;
        }

        void CreateDefaultConfig(CacheData data)
        {
            // Defaults are added only for the Local credential provider type.
            data.GlobalConfiguration.Add(CredentialProviderType.Local, CreateDefaultGlobalSettings_MostStrictOfflineMode());
            data.MachineConfigurations.Add(CredentialProviderType.Local, CreateDefaultMachineSettings_MostStrict());
        }

        LocalLoginSettings CreateDefaultGlobalSettings_MostStrictOfflineMode()
        {
            // Offline logon is denied, and the offline OTP count is set to 20.
            return new LocalLoginSettings() {
                SafeModeEnabled = true,
                ScreenLockEnabled = true,
                UACEnabled = true,
                OfflineMode = OfflineOTPMode.DenyAccess,
                AllowWithNotPossibleCredentials = false,
                OfflineOtpsCountSetting = 20
            };
        }

        /// <summary>
        /// Users without 2FA are not allowed, and the component is enabled.
        /// </summary>
        ComponentSettings CreateDefaultMachineSettings_MostStrict()
        {
            return new ComponentSettings() {
                AllowNon2FaUsers = false,
                Enabled = true,
            };
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
