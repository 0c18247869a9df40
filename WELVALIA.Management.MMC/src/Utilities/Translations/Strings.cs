/*
 * Stores translated strings per language and resolves keys against a list of preferred languages.
 * Every lookup walks the per-language sets in the order produced by LanguageSelection, so the
 * first set holding a key wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace WELVALIA.Utilities.Translations
{
    public class Strings
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private class StringsForLanguage
        {
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Keyed by the language taken from each resource name; these keys are the available
        /// languages ranked on every lookup.
        /// </summary>
        private Dictionary<string, StringsForLanguage> languageToStrings = new Dictionary<string, StringsForLanguage>();

        public void Add(string language, string key, string value)
        {
            StringsForLanguage stringsForLanguage;
            if (!languageToStrings.TryGetValue(language, out stringsForLanguage))
            {
                stringsForLanguage = new StringsForLanguage();
                languageToStrings.Add(language, stringsForLanguage);
            }

            // Keys must be unique within one language; the same key under different languages is
            // the normal case.
            if (stringsForLanguage.strings.ContainsKey(key))
                throw new Exception("String key already used: " + key);

            stringsForLanguage.strings.Add(key, value);
        }

        public string GetOneString(string key, string[] preferredLanguages)
        {
            foreach (var stringsForLanguage in IterateStringSets(preferredLanguages))
            {
                string nullableValue;
                if (stringsForLanguage.strings.TryGetValue(key, out nullableValue))
                    return nullableValue;
            }

            // Also reached when no available language matches any preferred language, since then
            // no set is visited at all.
            throw new Exception("String not found: " + key);
        }

        /// <summary>
        /// Gathers the union of keys from every matching set, then resolves each key through
        /// GetOneString so it takes its value from the best-ranked set. A key found only in a
        /// lower-ranked language still appears, with that language's value.
        /// </summary>
        public Dictionary<string, string> GetAllStrings(string[] preferredLanguages)
        {
            var allKeys = new HashSet<string>();
            foreach (var stringsForLanguage in IterateStringSets(preferredLanguages))
            {
                foreach (var pairKeyValue in stringsForLanguage.strings)
                    allKeys.Add(pairKeyValue.Key);
            }

            var result = new Dictionary<string, string>();
            foreach (var key in allKeys)
                result.Add(key, GetOneString(key, preferredLanguages));

            return result;
        }

        /// <summary>
        /// Returns the caller's preferred-language string as given, not the available language it
        /// matched; e.g. "en-US" matching "en" returns "en-US".
        /// </summary>
        public string DetectUsedLanguage(string[] preferredLanguages)
        {
            var sortedAvailableLanguages = LanguageSelection.GetSortedAvailableLanguages(preferredLanguages, languageToStrings.Keys);
            var detectedLanguage = sortedAvailableLanguages.Select(x => x.ForPreferredLanguage).FirstOrDefault();
            if (detectedLanguage != null)
                return detectedLanguage;

            Logger.Info("No language detected from preferred languages {0}", String.Join(",", preferredLanguages));
            return "en";   
        }

        private IEnumerable<StringsForLanguage> IterateStringSets(string[] preferredLanguages)
        {
            // when looking for a string, order in which the string sets should be considered:
            // - most specific to least specific
            // - among preferred languages take the first that match
            var sortedAvailableLanguages = LanguageSelection.GetSortedAvailableLanguages(preferredLanguages, languageToStrings.Keys);
            // The indexer lookup succeeds because the ranked names come from this dictionary's own
            // keys.
            return sortedAvailableLanguages.Select(x => languageToStrings[x.AvailableLanguage]).AsEnumerable();
        }
    }
}
