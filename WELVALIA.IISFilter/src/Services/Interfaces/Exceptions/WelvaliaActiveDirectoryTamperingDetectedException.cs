/*
 * Exception with a fixed message saying a user could not be loaded because tampering was detected.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaActiveDirectoryTamperingDetectedException : WelvaliaException
    {
        public WelvaliaActiveDirectoryTamperingDetectedException() : base("Unable to load user: tampering detected on authentication data")
        {
        }
    }
}
