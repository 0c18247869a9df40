using System;
using System.Linq;

namespace WELVALIA.Utilities
{
    public static class VersionUtils
    {
        /// <summary>
        /// Parses a version such as "1.8.0.131" or "11"; text after the leading digits of a part
        /// ("0-ea") is ignored. Returns null when no number can be read.
        /// </summary>
        public static Version SafeStringToVersion(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            var parts = text.Trim().Split('.').Take(4)
                .Select(p => new string(p.TakeWhile(char.IsDigit).ToArray()))
                .TakeWhile(p => p.Length > 0)
                .Select(int.Parse)
                .ToList();
            switch (parts.Count)
            {
                case 0: return null;
                case 1: return new Version(parts[0], 0);
                case 2: return new Version(parts[0], parts[1]);
                case 3: return new Version(parts[0], parts[1], parts[2]);
                default: return new Version(parts[0], parts[1], parts[2], parts[3]);
            }
        }

        /// <summary>
        /// Windows version as the integer Windows uses for it: major * 100 + minor, for example
        /// 6.3 (Windows 8.1 / Server 2012 R2) gives 603 and 10.0 gives 1000.
        /// </summary>
        public static int ToWindowsInteger(this Version version)
        {
            return version.Major * 100 + version.Minor;
        }
    }
}
