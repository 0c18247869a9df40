/*
 * Fatal client exception for a core service that cannot be reached.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaNoContactableServerException : WelvaliaFatalClientException
    {
        public WelvaliaNoContactableServerException()
            : this("")
        {
        }

        /// <summary>
        /// An empty or null detail ends the sentence with '.'; otherwise ': ' and the detail
        /// follow. The parameterless constructor passes an empty string.
        /// </summary>
        public WelvaliaNoContactableServerException(string message)
            : base(string.Format("Could not connect to the {0} Core Service", "SOLVEREN Secure Authentication") + (string.IsNullOrEmpty(message) ? "." : ": " + message))
        {
        }

        protected WelvaliaNoContactableServerException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
