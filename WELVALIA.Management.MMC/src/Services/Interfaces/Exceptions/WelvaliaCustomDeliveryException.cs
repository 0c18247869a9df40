/*
 * Exceptions for a custom delivery application. A base class carries a plain message; one subclass
 * covers a malformed command line and also keeps the raw reason, and another covers the
 * application failing.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaCustomDeliveryException : WelvaliaException
    {
        public WelvaliaCustomDeliveryException(string message)
            : base(message)
        {
        }

        protected WelvaliaCustomDeliveryException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaCustomDeliveryAppSyntaxError : WelvaliaCustomDeliveryException
    {
        /// <summary>
        /// Holds only the reason text, without the surrounding sentence; it stays null after
        /// re-creation through the marker constructor, which does not set it.
        /// </summary>
        public string Reason { get; private set; }

        public WelvaliaCustomDeliveryAppSyntaxError(string reason)
            : base(string.Format("Syntax error ({0}) in the custom application command line.", reason))
        {
            Reason = reason;
        }

        protected WelvaliaCustomDeliveryAppSyntaxError(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaCustomDeliveryAppFilure : WelvaliaCustomDeliveryException
    {
        /// <summary>
        /// Wraps the message, so 'exit code 2' becomes 'Custom delivery application failed: exit
        /// code 2'.
        /// </summary>
        public WelvaliaCustomDeliveryAppFilure(string message)
            : base(string.Format("Custom delivery application failed: {0}", message))
        {
        }

        protected WelvaliaCustomDeliveryAppFilure(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
