/*
 * Persists hard tokens in one file as an indented JSON object that maps serial number to token
 * data. Every operation reads and deserializes the whole file. Changes are made to that dictionary
 * and the whole file is then rewritten, with load, change and save inside one lock so they do not
 * interleave on this instance. The lock belongs to the instance, so separate instances or
 * processes using the same file are not coordinated.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELVALIA.Utilities.Collections;
using Newtonsoft.Json;
using NLog;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Core.HardTokens.Storage
{
    public class JsonFileHardTokenStorage : IHardTokenStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _filename;
        private readonly object _lock = new object();

        /// <summary>
        /// The path is made absolute once, so later reads and writes do not depend on the current
        /// directory. A missing file is created empty, and LoadHardTokens reads an empty file as an
        /// empty collection.
        /// </summary>
        public JsonFileHardTokenStorage(string filename)
        {
            _filename = Path.GetFullPath(filename);
            Logger.Debug("JsonFileHardTokenStorage instantiated using file '{0}'.", _filename);
            if (!File.Exists(_filename))
            {
                Logger.Debug("Hard token storage file does not exist; attempting to create a new one.");
                File.Create(_filename).Close();
            }
        }

        public Option<HardTokenData> GetHardToken(string hardTokenSerialNumber)
        {
            Logger.Debug("Getting hard token with serial number '{0}'", hardTokenSerialNumber);
            Dictionary<string, HardTokenData> hardTokens = null;
            // Only the file read is locked, and the lookup then works on the dictionary freshly
            // deserialized for this call.
            lock (_lock)
            {
                hardTokens = LoadHardTokens();
            }

            HardTokenData hardToken;
            // On a miss, hardToken is left at its default value, and that is what Option.Create
            // receives.
            if (!hardTokens.TryGetValue(hardTokenSerialNumber, out hardToken))
            {
                Logger.Debug("Hard token with serial number '{0}' could not be loaded", hardTokenSerialNumber);
            }

            return Option.Create(hardToken);
        }

        public IList<HardTokenData> GetHardTokens()
        {
            Logger.Debug("Getting all hard tokens.");
            Dictionary<string, HardTokenData> hardTokens = null;
            lock (_lock)
            {
                hardTokens = LoadHardTokens();
            }

            return hardTokens.Values.ToList();
        }

        public IList<HardTokenData> GetAvailableHardTokens()
        {
            Logger.Debug("Getting all available hard tokens.");
            Dictionary<string, HardTokenData> hardTokens = null;
            lock (_lock)
            {
                hardTokens = LoadHardTokens();
            }

            // The filter runs outside the lock on the loaded copy, and available means
            // AssignedUserGuid is null or empty.
            return hardTokens.Values.Where(h => string.IsNullOrEmpty(h.AssignedUserGuid)).ToList();
        }

        public void CreateHardToken(HardTokenData hardTokenData)
        {
            Logger.Debug("Creating hard token with serial number '{0}'", hardTokenData.SerialNumber);
            if (string.IsNullOrEmpty(hardTokenData.SerialNumber))
            {
                throw new System.ArgumentException("Hard token ID must be set", "hardTokenData");
            }

            lock (_lock)
            {
                // Load, check and save all happen under the lock, so two creates of the same
                // serial on this instance cannot both pass the ContainsKey check.
                var hardTokens = LoadHardTokens();

                if (hardTokens.ContainsKey(hardTokenData.SerialNumber))
                {
                    throw WelvaliaHardTokenAlreadyExistsException.Construct(hardTokenData.SerialNumber);
                }

                hardTokens[hardTokenData.SerialNumber] = hardTokenData;
                SaveHardTokens(hardTokens);
            }
        }

        public void UpdateHardToken(HardTokenData hardTokenData)
        {
            Logger.Debug("Updating hard token with serial number '{0}'", hardTokenData.SerialNumber);
            if (string.IsNullOrEmpty(hardTokenData.SerialNumber))
            {
                throw new System.ArgumentException("Hard token ID must be set", "hardTokenData");
            }

            lock (_lock)
            {
                var hardTokens = LoadHardTokens();

                if (!hardTokens.ContainsKey(hardTokenData.SerialNumber))
                {
                    throw WelvaliaHardTokenNotFoundException.Construct(hardTokenData.SerialNumber);
                }

                hardTokens[hardTokenData.SerialNumber] = hardTokenData;
                SaveHardTokens(hardTokens);
            }
        }

        public void DeleteHardToken(string hardTokenSerialNumber)
        {
            Logger.Debug("Deleting hard token with serial number '{0}'", hardTokenSerialNumber);
            lock (_lock)
            {
                var hardTokens = LoadHardTokens();

                // The file is rewritten even when the serial was not present.
                hardTokens.Remove(hardTokenSerialNumber);
                SaveHardTokens(hardTokens);
            }
        }

        private void SaveHardTokens(Dictionary<string, HardTokenData> hardTokens)
        {
            Logger.Debug("Saving hard token data to '{0}'", _filename);
            // WriteAllText replaces the whole file content, and Indented only affects layout.
            File.WriteAllText(_filename, JsonConvert.SerializeObject(hardTokens, Formatting.Indented));
        }

        private Dictionary<string, HardTokenData> LoadHardTokens()
        {
            Logger.Debug("Loading hard token data from '{0}'.", _filename);
            var contents = File.ReadAllText(_filename);
            // The empty file made by the constructor yields a new dictionary without calling the
            // deserializer.
            if (string.IsNullOrEmpty(contents))
            {
                Logger.Debug("No hard token data in file; returning new collection.");
                return new Dictionary<string, HardTokenData>();
            }

            return JsonConvert.DeserializeObject<Dictionary<string, HardTokenData>>(contents);
        }
    }
}
