/*
 * Names the two realm types; All lists both, system first.
 */
namespace WELVALIA.Constants
{
    public static class RealmTypes
    {
        public const string System = "system";
        public const string Auth = "auth";

        public static readonly string[] All = { System, Auth };
    }
}
