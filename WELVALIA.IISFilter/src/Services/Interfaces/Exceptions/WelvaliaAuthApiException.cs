/*
 * Abstract base for Auth API exceptions; only subclasses can construct it, and they must supply a
 * message.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public abstract class WelvaliaAuthApiException : WelvaliaException
    {
        protected WelvaliaAuthApiException(string message) : base(message)
        {
        }
    }
}
