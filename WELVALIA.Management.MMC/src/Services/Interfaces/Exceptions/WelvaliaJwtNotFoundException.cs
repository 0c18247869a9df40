/*
 * Exception for a missing JWT. The parameterless constructor writes no Debug log; the message
 * constructor logs through WelvaliaException.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaJwtNotFoundException : WelvaliaException
    {
        public WelvaliaJwtNotFoundException()
            : base()
        {
        }

        public WelvaliaJwtNotFoundException(string message)
            : base(message)
        {
        }

        protected WelvaliaJwtNotFoundException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
