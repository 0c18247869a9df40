/*
 * Key and LDAP attribute names for realm data, plus a default OU name.
 */
namespace WELVALIA.Constants
{
    public static class RealmConstants
    {
        public const string HashKey = "Hash";
        /// <summary>
        /// cn and ou are the standard LDAP short names for common name and organizational unit.
        /// </summary>
        public const string CommonNameKey = "cn";
        public const string DistinguishedNameAttribute = "distinguishedName";
        public const string NameAttribute = "name";
        public const string AdspathAttribute = "adspath";
        public const string CanonicalName = "canonicalName";
        public const string ObjectGuid = "objectGUID";
        public const string OrganizationalUnit = "ou";
        public const string DefaultUsersOrganizationalUnit = "Users";
    }
}
