/*
 * Realm category identifiers, stored as lowercase snake_case strings.
 */
namespace WELVALIA.Constants
{
    public static class RealmCategories
    {
        public const string Custom = "custom";
        public const string AdOrLdap = "ad_ldap";
        public const string WindowsComputer = "windows_computer";
    }
}
