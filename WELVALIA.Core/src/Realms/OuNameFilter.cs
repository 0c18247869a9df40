/*
 * Decides whether an organizational unit name may be processed by rejecting exact matches against
 * a list of names and names starting with any listed prefix. Both checks compare against the
 * lowercased input.
 */
using NLog;

namespace WELVALIA.Core.Realms
{
    public static class OuNameFilter
    {
        #region Private fields

        private static readonly string[] forbiddenNames = new string[]
        {
            "domain controllers",
            "solveren secure authentication"
        };

        private static readonly string[] forbiddenPrefixes = new string[]
        {
        };

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Public methods

        public static bool IsNameAllowed(string ouName)
        {
            // Only the input is lowercased, so entries in both arrays must be written in lowercase
            // to ever match; a null name throws here.
            var ouNameLower = ouName.ToLowerInvariant();

            for (var i = 0; i < forbiddenNames.Length; i++)
            {
                if (ouNameLower == forbiddenNames[i])
                {
                    Logger.Trace(@"Organizational Unit name ""{0}"" is excluded from processing", ouName);
                    return false;
                }
            }

            for (var l = 0; l < forbiddenPrefixes.Length; l++)
            {
                // StartsWith with a single string argument uses the current culture's comparison.
                if (ouNameLower.StartsWith(forbiddenPrefixes[l]))
                {
                    Logger.Trace(@"Organizational Unit name ""{0}"" starting with prefix ""{1}"" is excluded from processing", ouName,
                        ouName.Substring(0, forbiddenPrefixes[l].Length));
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
