/*
 * Raised when the Authentication Server lacks FIDO support. It has one fixed message, plus the
 * marker constructor used for re-creation from a fault.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaFidoNotSupportedException : WelvaliaException
    {
        public WelvaliaFidoNotSupportedException()
            : base("FIDO is not supported by this Authentication Server.")
        {
        }

        protected WelvaliaFidoNotSupportedException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
