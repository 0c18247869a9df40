/*
 * Turns an Accept-Language header into an ordered list of lowercase language codes, always ending
 * with "en" if it is not already present. Also copies a string table into a JSON object.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.ExternalComponentCommon
{
    public static class TranslationsUtils
    {
        public static string[] PreferredLanguagesFromAcceptLanguageHeader(string acceptLanguageOrNull)
        {
            if (acceptLanguageOrNull == null)
            {
                acceptLanguageOrNull = "";
            }
            // Splitting on both ',' and ';' turns quality values into separate items, which are
            // then dropped. For example, "en-US,en;q=0.9,fr_FR" becomes ["en-us","en","fr-fr"]. A
            // null header yields just ["en"].
            List<string> result = acceptLanguageOrNull.Split(new char[] { ',', ';' }).ToList()
                .Select(s => s.Trim().ToLowerInvariant())
                .Select(Normalize)
                .Where(s => s != "")
                .Where(s => s != "*")
                .Where(s => !s.StartsWith("q="))
                .ToList();
            if (!result.Contains("en"))
            {
                result.Add("en");
            }
            return result.ToArray();
        }

        public static JObject StringsToJsonObject(Dictionary<string, string> strings)
        {
            JObject result = new JObject();
            foreach (var kvp in strings)
            {
                result.Add(new JProperty(kvp.Key, kvp.Value));
            }
            return result;
        }

        private static string Normalize(string language)
        {
            string[] split = language.Split(new char[] { '_', '-' });
            if (split.Length >= 2)
            {
                // Anything after the second subtag is dropped, so "zh-hant-tw" becomes "zh-hant".
                return split[0] + "-" + split[1];
            }
            else if (split.Length == 1)
            {
                return split[0];
            }
            else
            {
                return "";
            }
        }
    }
}
