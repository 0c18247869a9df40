/*
 * Holds a domain or computer name with a SecureString password; both are set by the constructor
 * and are read-only outside the class.
 */
using System.Security;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    public class ImpersonationParams
    {
        public string DomainOrComputer { get; private set; }
        public SecureString Password { get; private set; }

        public ImpersonationParams(string domainOrComputer, SecureString password)
        {
            DomainOrComputer = domainOrComputer;
            Password = password;
        }
    }
}
