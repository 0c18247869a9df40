/*
 * User account exceptions rooted at WelvaliaUserException. Concrete classes cover a missing
 * username, locked or disabled accounts, disabled methods, bad phone or email, invalid operations
 * and invalid passwords, and there is an abstract storage layer with one concrete subclass.
 * Fixed-message classes log their text at construction through WelvaliaException. Names without
 * the Exception suffix keep their full tail as the fault identifier, for example
 * 'AccountLockedorDisabled'.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaUserException : WelvaliaException
    {
        /// <summary>
        /// Protected and without a reason, so only subclasses call it and nothing is logged.
        /// </summary>
        protected WelvaliaUserException()
        {
        }

        /// <summary>
        /// Public, so general user errors can be thrown directly with any message.
        /// </summary>
        public WelvaliaUserException(string message)
            : base(message)
        {
        }

        protected WelvaliaUserException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaUserNotFoundException : WelvaliaUserException
    {
        public WelvaliaUserNotFoundException()
            : base("Username does not exist")
        {
        }

        /// <summary>
        /// Reached only through Construct; Construct("u1") gives the message Username 'u1' does not
        /// exist.
        /// </summary>
        private WelvaliaUserNotFoundException(string username)
            : base(string.Format("Username '{0}' does not exist", username))
        {
        }

        public static WelvaliaUserNotFoundException Construct(string username)
        {
            return new WelvaliaUserNotFoundException(username);
        }

        protected WelvaliaUserNotFoundException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Identifier 'AccountLockedorDisabled', since no Exception suffix is present to strip.
    /// </summary>
    public class WelvaliaAccountLockedorDisabled : WelvaliaUserException
    {
        public WelvaliaAccountLockedorDisabled()
            : base("The user account is either locked out or disabled")
        {
        }

        protected WelvaliaAccountLockedorDisabled(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Identifier 'AuthenticationMethodNotEnabled'; fixed message only.
    /// </summary>
    public class WelvaliaAuthenticationMethodNotEnabled : WelvaliaUserException
    {
        public WelvaliaAuthenticationMethodNotEnabled()
            : base("The requested authentication method is not enabled")
        {
        }

        protected WelvaliaAuthenticationMethodNotEnabled(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Fixed message only; unlike the email class below, it has no message overload.
    /// </summary>
    public class WelvaliaMissingOrInvalidPhoneNumber : WelvaliaUserException
    {
        public WelvaliaMissingOrInvalidPhoneNumber()
            : base("The phone number associated with this account is either missing or invalid.")
        {
        }

        protected WelvaliaMissingOrInvalidPhoneNumber(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaMissingOrInvalidEmail : WelvaliaUserException
    {
        public WelvaliaMissingOrInvalidEmail()
            : base("The email address associated with this account is either missing or invalid.")
        {
        }

        /// <summary>
        /// Lets a caller say which email problem occurred in place of the generic text.
        /// </summary>
        public WelvaliaMissingOrInvalidEmail(string message)
            : base(message)
        {
        }

        protected WelvaliaMissingOrInvalidEmail(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaUserInvalidOperationException : WelvaliaUserException
    {
        /// <summary>
        /// Only a caller message is possible; there is no default text.
        /// </summary>
        public WelvaliaUserInvalidOperationException(string message)
            : base(message)
        {
        }

        protected WelvaliaUserInvalidOperationException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaUserInvalidPasswordException : WelvaliaUserException
    {
        /// <summary>
        /// Identifier 'UserInvalidPassword' after both the prefix and the suffix are removed.
        /// </summary>
        public WelvaliaUserInvalidPasswordException()
            : base("The password provided for the account is invalid.")
        {
        }

        protected WelvaliaUserInvalidPasswordException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Abstract, so instances come from a subclass such as WelvaliaAdUserStorageException.
    /// </summary>
    public abstract class WelvaliaUserStorageException : WelvaliaUserException
    {
        protected WelvaliaUserStorageException()
        {
        }        

        protected WelvaliaUserStorageException(string message)
            : base(message)
        {
        }

        protected WelvaliaUserStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaAdUserStorageException : WelvaliaUserStorageException
    {
        /// <summary>
        /// Passes no reason, so no Debug or stack-trace log is written.
        /// </summary>
        public WelvaliaAdUserStorageException()
        {
        }

        public WelvaliaAdUserStorageException(string message)
            : base(message)
        {
        }

        protected WelvaliaAdUserStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
