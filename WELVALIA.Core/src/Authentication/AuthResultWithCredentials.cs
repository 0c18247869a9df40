/*
 * A mutable data holder whose properties can be set one by one after the parameterless
 * constructor, or all at once through the second constructor.
 */
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Authentication
{
    /// <summary>
    /// Authentication outcome together with the credentials involved and the second-factor type
    /// recorded for the audit.
    /// </summary>
    public class AuthResultWithCredentials
    {
        public AuthResult AuthResult { get; set; }
        public Credentials Credentials { get; set; }
        public EnabledCredentials EnabledCredentials { get; set; }
        /// <summary>
        /// Nullable, and null whenever no second-factor type was supplied.
        /// </summary>
        public Audit2FaTypes? Audit2FaType { get; set; }

        public AuthResultWithCredentials()
        {
        }

        /// <summary>
        /// Omitting audit2FaType leaves Audit2FaType null. The other three arguments are stored as
        /// given.
        /// </summary>
        public AuthResultWithCredentials(AuthResult authResult, Credentials credentials, EnabledCredentials enabledCredentials, Audit2FaTypes? audit2FaType = null)
        {
            AuthResult = authResult;
            Credentials = credentials;
            EnabledCredentials = enabledCredentials;
            Audit2FaType = audit2FaType;
        }
    }
}
