/*
 * Holds the process-wide string store and the source of preferred languages, and resolves keys
 * through them; Reset drops all registered strings, so RegisterStrings must run again before T can
 * find any key.
 */
using System;
using System.Reflection;

namespace WELVALIA.Utilities.Translations
{
    public static class Translations
    {
        public static Strings strings = new Strings();
        public static Func<string[]> GetPreferredLanguages = DefaultPreferredLanguages.GetPreferredLanguages;

        public static void Reset()
        {
            strings = new Strings();
        }

        public static void RegisterStrings(Assembly assembly, string stringSetName)
        {
            StringsLoader.LoadStrings(assembly, stringSetName, strings);
        }

        public static string T(string key)
        {
            var preferredLanguages = GetPreferredLanguages();
            return strings.GetOneString(key, preferredLanguages);
        }
    }
}
