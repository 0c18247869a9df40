/*
 * Pairs an authentication result and its credentials with a plain password string. The first
 * constructor unpacks an existing AuthResultWithCredentials into its result, credentials and
 * enabled credentials, then chains to the second constructor. The second passes them with the 2FA
 * audit type to the base before storing the password.
 */
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Authentication
{
    public class AuthResultWithCompoundCredentials : AuthResultWithCredentials
    {
        public string Password { get; set; }
        
        public AuthResultWithCompoundCredentials(
            AuthResultWithCredentials authResultWithCredentials, 
            string password,
            Audit2FaTypes? audit2FaType
            ) 
            : this(
                authResultWithCredentials.AuthResult, 
                authResultWithCredentials.Credentials, 
                authResultWithCredentials.EnabledCredentials,
                password,
                audit2FaType)
        {
        }

        public AuthResultWithCompoundCredentials(
            AuthResult authResult, 
            Credentials credentials, 
            EnabledCredentials enabledCredentials,
            string password,
            Audit2FaTypes? audit2FaType)
            : base(authResult, credentials, enabledCredentials, audit2FaType)
        {
            // The password is stored exactly as passed; nothing here rejects null or empty values.
            Password = password;
        }
    }
}
