/*
 * Exception for LDAP sync errors. It takes only a caller message, which the base logs, plus the
 * re-creation constructor.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaSyncLdapException : WelvaliaException
    {
        public WelvaliaSyncLdapException(string message)
            : base(message)
        {
        }

        protected WelvaliaSyncLdapException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
