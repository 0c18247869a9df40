using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Authentication
{
    /// <summary>
    /// Interface to any authentication stores (eg. Active Directory, other LDAP directories etc)
    /// </summary>
    public interface IStaticPasswordAuthenticator
    {
        /// <summary>
        /// Returns the authentication outcome together with MS-CHAPv2 key material for the caller.
        /// </summary>
        AuthResult AuthenticateNtlmPassword(CoreAuthParameters ap);
        /// <summary>
        /// Returns true only when the credentials are valid.
        /// </summary>
        bool AuthenticatePlaintextPassword(string username, string password);
    }
}
