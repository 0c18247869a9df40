namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// The name has no "Exception" suffix, so only the prefix is stripped and the error identifier
    /// is "Failed2FA".
    /// </summary>
    public class WelvaliaFailed2FA : WelvaliaException
    {
        /// <summary>
        /// The default message says the second factor is missing, even though the class is named
        /// for a failed second factor.
        /// </summary>
        public WelvaliaFailed2FA()
            : base("Missing 2FA.")
        {
        }

        /// <summary>
        /// Lets the caller replace the default "Missing 2FA." text.
        /// </summary>
        public WelvaliaFailed2FA(string message)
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
        protected WelvaliaFailed2FA(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
