namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// Error identifier stays "WELVALIAElasticConnectorUnsupportedVersion", because the prefix
    /// check in WelvaliaException.GetFault is case-sensitive and only strips "Welvalia".
    /// </summary>
    public class WELVALIAElasticConnectorUnsupportedVersionException : WELVALIAElasticConnectorException
    {
        /// <summary>
        /// The parameterless form supplies a fixed message, so the debug log in the base
        /// constructor still records a reason.
        /// </summary>
        public WELVALIAElasticConnectorUnsupportedVersionException()
            : base("Unsupported version of elastic server.")
        {
        }

        /// <summary>
        /// The caller's message replaces the default text completely.
        /// </summary>
        public WELVALIAElasticConnectorUnsupportedVersionException(string message)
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
        protected WELVALIAElasticConnectorUnsupportedVersionException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
