/*
 * SMS failure exception built either with a fixed default message or with a caller-supplied one.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaSmsFailedException : WelvaliaException
    {
        public WelvaliaSmsFailedException() : base("The SMS message could not be sent.")
        {
        }

        public WelvaliaSmsFailedException(string message) : base(message)
        {
        }
    }
}
