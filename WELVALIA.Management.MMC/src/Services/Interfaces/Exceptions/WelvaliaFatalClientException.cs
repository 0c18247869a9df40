/*
 * Base for fatal client exceptions. It offers only the logging message constructor and the marker
 * constructor used for re-creation.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaFatalClientException : WelvaliaException
    {
        public WelvaliaFatalClientException(string message)
            : base(message)
        {
        }

        protected WelvaliaFatalClientException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
