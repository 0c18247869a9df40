namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// An exception that's thrown when email sending failed.
    /// <para>
    /// Prefix "Welvalia" is silently removed from exception's class name in error responses, remaining string is used as identifier.
    /// Exception class names MUST end with "Exception" as it's removed from the error identifier.
    /// </para>
    /// </summary>
    public class WelvaliaEmailException : WelvaliaException
    {
        /// <summary>
        /// Uses a fixed message, so the fault sent to the client is never empty.
        /// </summary>
        public WelvaliaEmailException()
            : base("Email sending failed.")
        {
        }

        /// <summary>
        /// Takes a caller-supplied message for callers that can give the specific sending failure.
        /// </summary>
        public WelvaliaEmailException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// For internal use only. For reconstructing the exception on the client-side.
        /// </summary>
        /// <remarks>
        /// Do NOT remove/rename this constructor!
        /// When requesting a constructor from a type using <see cref="System.Type.GetConstructor(System.Reflection.BindingFlags,System.Reflection.Binder,System.Type[],System.Reflection.ParameterModifier[])" />
        /// it specifically requires this constructor with <c>private</c> access and (<c>string</c>,<c>internalType</c>) constructors unless
        /// explicitly specified otherwise using <c>System.Reflection.BindingFlags</c>.
        /// Methods that obtain available constructors require specific constructors by default, too, so changing this constructor will break
        /// <see cref="WelvaliaFault.GetException()"/>.
        /// </remarks>
        protected WelvaliaEmailException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
