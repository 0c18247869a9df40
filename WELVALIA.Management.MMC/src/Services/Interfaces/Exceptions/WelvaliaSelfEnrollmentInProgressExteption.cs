/*
 * Raised when another self-enrollment is running. The name ends in 'Exteption', so GetFault strips
 * no suffix and reports 'SelfEnrollmentInProgressExteption'.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaSelfEnrollmentInProgressExteption : WelvaliaException
    {
        public WelvaliaSelfEnrollmentInProgressExteption()
            : base("Another self-enrollment is in progress.")
        {
        }

        protected WelvaliaSelfEnrollmentInProgressExteption(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
