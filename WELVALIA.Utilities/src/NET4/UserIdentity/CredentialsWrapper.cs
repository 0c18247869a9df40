using System.Security;

namespace WELVALIA.Utilities.NET4.UserIdentity
{
    /// <summary>
    /// User name, domain (or computer name) and password of a Windows account.
    /// </summary>
    public class CredentialsWrapper
    {
        public string UserName { get; private set; }
        public string Domain { get; private set; }
        public SecureString Password { get; private set; }

        public CredentialsWrapper(string userName, string domain, SecureString password)
        {
            UserName = userName;
            Domain = domain;
            Password = password;
        }
    }
}
