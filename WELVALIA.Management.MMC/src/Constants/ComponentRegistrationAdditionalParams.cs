/*
 * Parameter names for component registration; each value spells its member name exactly, as nameof
 * would.
 */
namespace WELVALIA.Constants
{
    public static class ComponentRegistrationAdditionalParams
    {
        public const string Name = "Name";
        public const string EnvironmentKey = "EnvironmentKey";
        public const string ApplicationVersion = "ApplicationVersion";
        public const string SiteUrl = "SiteUrl";
    }
}
