using System.DirectoryServices;

namespace WELVALIA.Utilities.Ldap
{
    /// <summary>
    /// Names of the LDAP attributes and filter used when syncing users, plus the bind type.
    /// </summary>
    public class SyncLdapConfiguration
    {
        public string UserObjectFilter { get; set; }
        public string UserAttributeName { get; set; }
        public string PhoneAttributeName { get; set; }
        public string EmailAttributeName { get; set; }
        public string DisplaynameAttributeName { get; set; }
        public string DistinguishedNameAttributeName { get; set; }
        public AuthenticationTypes AuthenticationType { get; set; }
    }
}
