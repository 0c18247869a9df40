/*
 * Exception with one fixed message for a request whose data cannot be used, plus the marker
 * constructor that fault re-creation looks up.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// Request malformed
    /// </summary>
    public class WelvaliaWcfInvalidRequest : WelvaliaException
    {
        public WelvaliaWcfInvalidRequest()
            : base("Invalid data in the request.")
        {
        }

        protected WelvaliaWcfInvalidRequest(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
