/*
 * Exception with a single fixed message that tells the user to check the server service and the
 * firewall. There is no public message constructor, so callers cannot change the text.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// The identifier is "ServerConnectionFailed". This class is not under
    /// WelvaliaFatalClientException.
    /// </summary>
    public class WelvaliaServerConnectionFailed : WelvaliaException
    {
        public WelvaliaServerConnectionFailed()
            : base("The SOLVEREN Secure Authentication server could not be contacted, please check that the service is running and that your firewall is correctly configured.")
        {
        }

        protected WelvaliaServerConnectionFailed(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
