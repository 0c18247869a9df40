/*
 * Exceptions for Active Directory connection errors. A reason passed in is appended to a fixed
 * prefix, and the ambiguous-result subclass reuses that prefixed form.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaActiveDirectoryException : WelvaliaException
    {
        public WelvaliaActiveDirectoryException()
            : base("Error while connecting to Active Directory.")
        {
        }

        public WelvaliaActiveDirectoryException(string reason)
            : base("Error while connecting to Active Directory: " + reason)
        {
        }

        protected WelvaliaActiveDirectoryException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaActiveDirectoryAmbiguousResultException : WelvaliaActiveDirectoryException
    {
        /// <summary>
        /// The reason passes through the base prefix, so 'two matches' becomes 'Error while
        /// connecting to Active Directory: two matches'.
        /// </summary>
        public WelvaliaActiveDirectoryAmbiguousResultException(string reason)
            : base(reason)
        {
        }

        protected WelvaliaActiveDirectoryAmbiguousResultException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
