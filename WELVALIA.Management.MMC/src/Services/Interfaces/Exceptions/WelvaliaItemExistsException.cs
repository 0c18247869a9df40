namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// An exception that's thrown when the item already exists.
    /// <para>
    /// Prefix "Welvalia" is silently removed from exception's class name in error responses, remaining string is used as identifier.
    /// Exception class names MUST end with "Exception" as it's removed from the error identifier.
    /// </para>
    /// </summary>
    public class WelvaliaItemExistsException : WelvaliaException
    {
        /// <summary>
        /// Calls the base parameterless constructor, so Message falls back to the default text of
        /// System.Exception and nothing is logged.
        /// </summary>
        public WelvaliaItemExistsException() : base()
        {
        }

        /// <summary>
        /// Prefer Create, which formats the item type and id in a consistent way.
        /// </summary>
        public WelvaliaItemExistsException(string message) : base(message)
        {
        }

        /// <summary>
        /// Example: Create("user", "jdoe") produces "Item exists (user): jdoe". A null argument is
        /// formatted as empty text.
        /// </summary>
        public static WelvaliaItemExistsException Create(string itemType, string itemId)
        {
            return new WelvaliaItemExistsException(string.Format("Item exists ({0}): {1}", itemType, itemId));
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
        /// <see cref="Exceptions.WelvaliaFault.GetException()"/>.
        /// </remarks>
        protected WelvaliaItemExistsException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
