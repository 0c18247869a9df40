namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// An exception that's thrown when the provided parameter has invalid value.
    /// <para>
    /// Prefix "Welvalia" is silently removed from exception's class name in error responses, remaining string is used as identifier.
    /// Exception class names MUST end with "Exception" as it's removed from the error identifier.
    /// </para>
    /// </summary>
    public class WelvaliaParameterException : WelvaliaException
    {
        /// <summary>
        /// The default text gives no parameter name; use the string overload to tell the client
        /// which parameter was invalid.
        /// </summary>
        public WelvaliaParameterException()
            : base("Invalid parameter.")
        {
        }

        /// <summary>
        /// The message goes to the client unchanged as WelvaliaFault.Message.
        /// </summary>
        public WelvaliaParameterException(string message)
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
        protected WelvaliaParameterException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
