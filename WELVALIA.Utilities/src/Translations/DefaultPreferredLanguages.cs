using System.Collections.Generic;
using System.Globalization;

namespace WELVALIA.Utilities.Translations
{
    /// <summary>
    /// Preferred languages of a process without a client request: the current UI culture, its
    /// neutral parent, and English as the last fallback.
    /// </summary>
    public static class DefaultPreferredLanguages
    {
        public static string[] GetPreferredLanguages()
        {
            var result = new List<string>();
            var culture = CultureInfo.CurrentUICulture;
            if (!string.IsNullOrEmpty(culture.Name))
                result.Add(culture.Name);
            if (!culture.IsNeutralCulture && !string.IsNullOrEmpty(culture.Parent.Name) && !result.Contains(culture.Parent.Name))
                result.Add(culture.Parent.Name);
            if (!result.Contains("en"))
                result.Add("en");
            return result.ToArray();
        }
    }
}
