/*
 * Exceptions for FIDO origin problems: an abstract base with the logging and re-creation
 * constructors, and two concrete cases for an origin that is not configured or not usable. The
 * class names start with upper-case WELVALIA, and the prefix check in WelvaliaException.GetFault
 * is case-sensitive, so that prefix stays in the identifier. For example,
 * WELVALIAFidoOriginNotSpecifiedException becomes 'WELVALIAFidoOriginNotSpecified'.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public abstract class WELVALIAFidoOriginException : WelvaliaException
    {
        /// <summary>
        /// This constructor skips the logging done by the string constructor of WelvaliaException.
        /// </summary>
        protected WELVALIAFidoOriginException()
        {
        }

        protected WELVALIAFidoOriginException(string message)
            : base(message)
        {
        }

        protected WELVALIAFidoOriginException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WELVALIAFidoOriginNotSpecifiedException : WELVALIAFidoOriginException
    {
        /// <summary>
        /// Private, so code outside the class creates instances only through Construct; the fixed
        /// message still goes through the logging string constructor.
        /// </summary>
        private WELVALIAFidoOriginNotSpecifiedException()
            : base("FIDO is not configured for this component.")
        {
        }

        public static WELVALIAFidoOriginNotSpecifiedException Construct()
        {
            return new WELVALIAFidoOriginNotSpecifiedException();
        }

        protected WELVALIAFidoOriginNotSpecifiedException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WELVALIAFidoOriginNotUsableException : WELVALIAFidoOriginException
    {
        public WELVALIAFidoOriginNotUsableException()
            : base("FIDO origin not usable under this component.")
        {
        }

        protected WELVALIAFidoOriginNotUsableException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
