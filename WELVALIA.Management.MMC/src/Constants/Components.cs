/*
 * Component identifiers whose string values equal their member names.
 */
namespace WELVALIA.Constants
{
    public static class Components
    {
        public const string Installer = "Installer";
        public const string Core = "Core";
    }
}
