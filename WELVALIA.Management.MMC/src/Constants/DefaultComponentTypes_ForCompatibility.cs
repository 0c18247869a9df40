/*
 * Holds three lowercase component-type identifiers as string constants.
 */
namespace WELVALIA.Constants
{
    public class DefaultComponentTypes_ForCompatibility
    {
        public const string MMC = "mmc";
        public const string ADUC = "aduc";
        public const string SETUP = "setup";
    }
}
