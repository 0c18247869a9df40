/*
 * Bundles a user key, a domain or computer name and a SecureString password for impersonation.
 * Clone copies the password so that each holder can dispose its own copy. DisposePassword can be
 * called more than once and leaves Password null, so Clone must run before it.
 */
using WELVALIA.Utilities.NET4.UserIdentity;
using WELVALIA.Utilities.Realms;
using System.Security;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption.Impersonation
{
    class ImpersonationCredentials
    {
        public UserKey UserKey { get; private set; }
        public string DomainOrComputer { get; private set; }
        public SecureString Password { get; private set; }

        internal ImpersonationCredentials(UserKey userKey, ImpersonationParams impersonationParams)
        {
            this.UserKey = userKey;
            this.DomainOrComputer = impersonationParams.DomainOrComputer;
            // Stores the caller's SecureString itself, not a copy, so disposing it here disposes
            // the caller's object as well.
            this.Password = impersonationParams.Password;
        }

        public CredentialsWrapper ToCredentialsWrapper()
        {
            return new CredentialsWrapper(this.UserKey.UserName, this.DomainOrComputer, this.Password);
        }

        internal ImpersonationCredentials Clone()
        {
            // Copy gives the clone its own SecureString, so disposing either password leaves the
            // other usable.
            return new ImpersonationCredentials(this.UserKey, new ImpersonationParams(DomainOrComputer, Password.Copy()));
        }

        internal void DisposePassword()
        {
            if (this.Password != null)
            {
                this.Password.Dispose();
                this.Password = null;
            }
        }
    }
}
