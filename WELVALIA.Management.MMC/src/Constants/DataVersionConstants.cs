/*
 * Current data version and compatibility level, each equal to its enum's top value 10.
 */
namespace WELVALIA.Constants
{
    public static class DataVersionConstants
    {
        public const int DataVersion = 10;
        public const int DataCompatibility = 10;
    }
}
