/*
 * String keys named after, and spelled like, the DataVersionConstants members.
 */
namespace WELVALIA.Constants
{
    public static class DataVersionKeys
    {
        public const string DataVersion = "DataVersion";
        public const string DataCompatibility = "DataCompatibility";
    }
}
