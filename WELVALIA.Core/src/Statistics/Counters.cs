/*
 * Counts named usage events in memory and periodically folds them into a JSON entry in the
 * Counters settings scope, keyed by machine name so each machine name has its own entry. Increment
 * adds to the in-memory dictionary. FlushToSettings merges that dictionary into this machine's
 * stored entry. ClearAndGet sums every stored entry plus the unflushed memory, empties both, and
 * reports every registered counter, using zero for any never incremented. One lock object guards
 * the in-memory dictionary and the settings reads and writes.
 */
using WELVALIA.Core.Storage;
using WELVALIA.Core.WebGUI;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Statistics
{
    public class Counters : ICounters
    {
        /// <summary>
        /// Static field initializers run before a static constructor body. registeredCounters
        /// therefore already holds the fixed names when the "browser_" names are added here.
        /// </summary>
        static Counters()
        {
            foreach (string browser in BrowserDetection.possibleBrowsers)
            {
                registeredCounters.Add("browser_" + browser);
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private WELVALIA.Core.Settings.ISettingsProvider _settingsProvider;
        private string _machineName;

        /// <summary>
        /// Registered counters
        /// </summary>
        static HashSet<string> registeredCounters = new HashSet<string>
        {
            //gui
            "webconsole",
            "mmc",
            "aduc",
            "aduc_multi_user_active",
            "aduc_multi_user_save",
            "aduc_single_user_active",
            "aduc_single_user_save",

            //auth
            "auth_sms",
            "auth_soft_tokens_otp", // Soft OTP
            "auth_soft_tokens_push", // Soft Push
            "auth_hard_tokens",
            "auth_fido",
            "auth_mrk",
            "generate_mrk", // MRK generate

            //offline
            "offline_soft",
            "offline_hard",
            "offline_fido",

            //whitelisted
            "whitelisted",

            //selfenroll
            "selfenroll_sms",
            "selfenroll_softtokens",
            "selfenroll_fido"
        };

        /// <summary>
        /// Counts not yet written to settings. They are only read or changed while lockObj is held.
        /// </summary>
        private Dictionary<string, int> inMemoryCounters = new Dictionary<string, int>();

        private object lockObj = new object();

        public Counters(IStorageProvider storageProvider)
        {
            _settingsProvider = storageProvider.Get().settingsProvider;
            _machineName = Environment.MachineName;
        }

        public Dictionary<string, int> ClearAndGet()
        {
            Logger.Trace("Clear and get");
            Dictionary<string, int> countersToReturn = new Dictionary<string, int>();
            lock (lockObj)
            {
                // Each setting in the scope is one machine's JSON dictionary, and all of them are
                // summed. For example, {"auth_sms":2} and {"auth_sms":3} stored, plus 1 in memory,
                // return 6.
                foreach (var setting in _settingsProvider.GetAllCoreSettings(SettingsScope.Counters.GetStringValue()))
                {
                    var counter = JsonConvert.DeserializeObject<Dictionary<string, int>>(setting.Value);
                    MergeCounters(countersToReturn, counter);
                }
                MergeCounters(countersToReturn, inMemoryCounters);
                // The stored scope and the memory are emptied under the same lock that covered the
                // reads. Each pending count is therefore returned by exactly one call.
                _settingsProvider.RemoveScope(SettingsScope.Counters.GetStringValue());
                inMemoryCounters.Clear();
            }

            //fill undefined counters with zero
            foreach (string regcount in registeredCounters)
            {
                if (!countersToReturn.ContainsKey(regcount))
                {
                    countersToReturn.Add(regcount, 0);
                }
            }

            return countersToReturn;
        }

        public void FlushToSettings()
        {
            Logger.Trace("Periodic flushing to settings");
            lock (lockObj)
            {
                FlushToSettingsInternal();
            }
        }

        public void Increment(string key)
        {
            // Unregistered names throw here, so only registered keys ever enter the in-memory
            // dictionary.
            if (!registeredCounters.Contains(key))
            {
                Logger.Error("Counter not registered: " + key);
                throw new Exception("Counter not registered");
            }
            lock (lockObj)
            {
                // TryGetValue leaves count at 0 for a key not yet seen, so the first increment
                // stores 1.
                inMemoryCounters.TryGetValue(key, out int count);
                int newcount = count + 1;

                Logger.Trace("Incrementing: {0} to {1}", key, newcount);
                inMemoryCounters[key] = newcount;
            }
        }

        private void FlushToSettingsInternal()
        {
            Logger.Trace("flushing to settings");
            // Nothing is written when no counts are pending, so the stored entry is not rewritten
            // needlessly.
            if (inMemoryCounters.Count == 0)
            {
                return;
            }
            Dictionary<string, int> countersToStore = new Dictionary<string, int>();
            // A null result means this machine name has nothing stored yet. Any stored counts are
            // merged with the pending ones, written back as one JSON string, and then memory is
            // cleared.
            string serializedInSettings = _settingsProvider.GetCoreSetting(SettingsScope.Counters.GetStringValue(), _machineName);
            if (serializedInSettings != null)
            {
                var deserializedCounters = JsonConvert.DeserializeObject<Dictionary<string, int>>(serializedInSettings);
                MergeCounters(countersToStore, deserializedCounters);
            }
            MergeCounters(countersToStore, inMemoryCounters);
            _settingsProvider.SetCoreSetting(SettingsScope.Counters.GetStringValue(), _machineName, JsonConvert.SerializeObject(countersToStore));
            inMemoryCounters.Clear();
        }

        private void MergeCounters(Dictionary<string, int> to, Dictionary<string, int> add)
        {
            // Adds each value in add to the same key in to, creating keys that are missing. For
            // example, to {a:2} with add {a:3,b:1} becomes {a:5,b:1}.
            foreach (var addEntry in add)
            {
                to.TryGetValue(addEntry.Key, out var count);
                int newcount = count + addEntry.Value;
                to[addEntry.Key] = newcount;
            }
        }

    }
}
