/*
 * Loads key=value string files embedded as assembly resources into a Strings instance. Each
 * resource name is split on dots to find the string-set name and the language. Each matching
 * resource is then read line by line, and every line is added under that language.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace WELVALIA.Utilities.Translations
{
    public static class StringsLoader
    {
        private const string StringsResourcesDir = "_strings";

        public static void LoadStrings(Assembly assembly, string stringSetName, Strings into)
        {
            foreach (var resourceName in assembly.GetManifestResourceNames())
            {
                var infoOrNull = GetResourceNameInfo_OrNull(resourceName);
                if (infoOrNull.HasValue && infoOrNull.Value.StringSetName == stringSetName)
                {
                    using (var stream = assembly.GetManifestResourceStream(resourceName))
                        ParseStringsFile(stream, infoOrNull.Value.Language, into);
                }
            }
        }

        private static void ParseStringsFile(Stream stream, string language, Strings into)
        {
            var reader = new StreamReader(stream, Encoding.UTF8);

            while (true)
            {
                var line = reader.ReadLine();
                if (line == null)
                    break;

                // Blank lines are skipped; there is no comment syntax, so any other line without
                // '=' aborts loading.
                line = line.Trim();
                if (line == "")
                    continue;

                var equalSignIndex = line.IndexOf('=');
                if (equalSignIndex == -1)
                    throw new Exception("Invalid string line format: " + line);

                // Splits at the first '=' only, so values may contain '='; nothing is trimmed
                // around it, so "a = b" gives key "a " and value " b".
                var key = line.Substring(0, equalSignIndex);
                var value = line.Substring(equalSignIndex + 1);

                into.Add(language, key, value);
            }
        }

        private static ResourceNameInfo? GetResourceNameInfo_OrNull(string resourceName)
        {
            // Example of resourceName: WELVALIA.Management.MMC.Resources._strings.main.en
            var components = resourceName.Split('.');
            // Uses the last "_strings" component, and the two components after it are the set name
            // and the language. "...Resources._strings.main.en" yields set "main" and language
            // "en", so a language name can't contain a dot.
            var stringsIndex = Array.FindLastIndex(components, x => x == StringsResourcesDir);
            if (stringsIndex == -1)
                return null;

            return new ResourceNameInfo { StringSetName = components[stringsIndex + 1], Language = components[stringsIndex + 2] };
        }

        struct ResourceNameInfo
        {
            public string StringSetName;
            public string Language;
        }
    }
}
