/*
 * Lowercase string identifiers for three component types, kept for compatibility.
 */
using WELVALIA.Utilities.Network;

namespace WELVALIA.Constants
{
    public class DefaultComponentTypes_ForCompatibility
    {
        public const string MMC = "mmc";
        public const string ADUC = "aduc";
        public const string SETUP = "setup";
    }
}
