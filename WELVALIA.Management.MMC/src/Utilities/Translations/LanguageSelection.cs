/*
 * Ranks the available string-set languages against a user's preferred languages, giving pairs of
 * preferred and available language in lookup order. Each preferred language is normalized, and
 * candidates are tried from most to least specific. A final pass then accepts any available
 * language that shares the primary subtag. The result is a lazy iterator, so it is recomputed on
 * every enumeration, and the same available language can appear more than once.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Utilities.Translations
{

    class LanguageSelection
    {
        /// <summary>
        /// Primary languages for which any regional variant may stand in for another during the
        /// first pass, so a preference for "en-US" can reach "en_gb" before the next preferred
        /// language is tried.
        /// </summary>
        private static HashSet<string> languagesWithInterchangeableDetails = new HashSet<string> { "en" };

        public class StringSetInfo
        {
            public string ForPreferredLanguage { get; private set; }
            public string AvailableLanguage { get; private set; }

            public StringSetInfo(string forPreferredLanguage, string availableLanguage)
            {
                ForPreferredLanguage = forPreferredLanguage;
                AvailableLanguage = availableLanguage;
            }
        }

        public static IEnumerable<StringSetInfo> GetSortedAvailableLanguages(IEnumerable<string> preferredLanguages, IEnumerable<string> availableLanguages)
        {
            foreach (var preferredLanguage in preferredLanguages)
            {
                var preferredLanguageNormalized = NormalizeLanguage(preferredLanguage);
                var preferredLanguageNormalizedShort = ExtractFirstLanguageComponentOnly(preferredLanguageNormalized);
				
                // Exact match on the normalized form; available names are compared as they stand,
                // so they only match if already lowercase with underscores.
                foreach (var availableLanguage in availableLanguages.Where(al => al == preferredLanguageNormalized))
                    yield return new StringSetInfo(preferredLanguage, availableLanguage);

                foreach (var availableLanguage in availableLanguages.Where(al => ExtractFirstLanguageComponentOnly(al) == preferredLanguageNormalized))
                    yield return new StringSetInfo(preferredLanguage, availableLanguage);

                // Primary-only fallback, e.g. "de-CH" normalizes to "de_ch", shortens to "de" and
                // matches an available "de".
                foreach (var availableLanguage in availableLanguages.Where(al => al == preferredLanguageNormalizedShort))
                    yield return new StringSetInfo(preferredLanguage, availableLanguage);

                if (languagesWithInterchangeableDetails.Contains(preferredLanguageNormalizedShort))
                    foreach (var availableLanguage in availableLanguages.Where(al => ExtractFirstLanguageComponentOnly(al) == preferredLanguageNormalizedShort))
                        yield return new StringSetInfo(preferredLanguage, availableLanguage);
            }

            // Reached only after the first pass over every preferred language, so with preferences
            // "fr-CA","de" and available "fr_fr","de", "de" ranks ahead of "fr_fr".
            foreach (var preferredLanguage in preferredLanguages)
            {
                var preferredLanguageNormalized = NormalizeLanguage(preferredLanguage);
                var preferredLanguageNormalizedShort = ExtractFirstLanguageComponentOnly(preferredLanguageNormalized);

                foreach (var availableLanguage in availableLanguages.Where(al => ExtractFirstLanguageComponentOnly(al) == preferredLanguageNormalizedShort))
                    yield return new StringSetInfo(preferredLanguage, availableLanguage);
            }
        }

        /// <summary>
        /// Example: "zh-Hant-TW" becomes "zh_hant_tw", then "zh_tw"; "zh-CHS" becomes "zh_cn";
        /// "sr-Latn-RS" is cut to its first two parts, "sr_latn".
        /// </summary>
        private static string NormalizeLanguage(string language)
        {
            language = language.ToLowerInvariant().Replace('-', '_');
            language = language.Replace("zh_hant_", "zh_");
            if (language == "zh_chs") language = "zh_cn";
            if (language == "zh_cht") language = "zh_tw";
            return string.Join("_", language.Split('_').Take(2).ToArray());
        }

        private static string ExtractFirstLanguageComponentOnly(string language)
        {
            return language.Split('_')[0];
        }
    }
}
