/*
 * Exception for failed provisioning, with a default message, a caller-supplied message, and the
 * marker constructor that fault re-creation needs.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaProvisioningFailedException : WelvaliaException
    {
        public WelvaliaProvisioningFailedException()
            : base("The provisioning failed.")
        {
        }

        public WelvaliaProvisioningFailedException(string message)
            : base(message)
        {
        }

        protected WelvaliaProvisioningFailedException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
