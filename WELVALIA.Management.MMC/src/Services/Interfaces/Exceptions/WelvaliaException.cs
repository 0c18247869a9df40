using System;
using NLog;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// A base exception for all WELVALIA-related exceptions.
    /// <para>
    /// Prefix "Welvalia" is silently removed from exception's class name in error responses, remaining string is used as identifier.
    /// Exception class names MUST end with "Exception" as it's removed from the error identifier.
    /// </para>
    /// </summary>
    public class WelvaliaException : Exception
    {
        /// <summary>
        /// Writes no log entry, unlike the string constructor.
        /// </summary>
        public WelvaliaException()
        {
        }

        /// <summary>
        /// Every exception built from a reason is logged at Debug level, with a Trace entry for the
        /// stack.
        /// </summary>
        public WelvaliaException(string reason)
            : base(reason)
        {
            // GetType() gives the most-derived type, so the log names the concrete subclass.
            Logger.Debug("WELVALIA Exception thrown with type {0} and reason: {1}.", GetType(), reason);

            // Reading the stack trace is guarded so that logging can never replace the exception
            // being built.
            try {
                Logger.Trace(Environment.StackTrace);
            }
            catch {
                Logger.Trace("Get StackTrace threw exception.");
            }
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
        protected WelvaliaException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message)
        {
            // Rebuilt exceptions are logged only at Trace level, so client-side rebuilds do not
            // repeat the server's Debug entry.
            Logger.Trace("Re-creating WELVALIA exception with type {0} and message: {1}.", GetType(), message);
        }

        /// <summary>
        /// Converts this exception into the serializable fault sent across the service boundary.
        /// Overrides must keep ExceptionClass resolvable by GetException.
        /// </summary>
        public virtual WelvaliaFault GetFault()
        {
            // Clean up the exception class name to make a suitable identifier.
            var type = GetType().Name;
            // The match is case-sensitive, so names starting with "WELVALIA" keep their prefix.
            if (type.StartsWith(possibleNamePrefix)) {
                type = type.Substring(possibleNamePrefix.Length);
            }
            // Example: "WelvaliaUserNotFoundException" gives the identifier "UserNotFound"; names
            // without the suffix are left as they are.
            if (type.EndsWith(possibleNameSuffix)) {
                type = type.Substring(0, type.Length - possibleNameSuffix.Length);
            }
            // ExceptionClass is the full type name without the assembly, which is what
            // GetException passes to Type.GetType.
            return new WelvaliaFault() { Message = Message, ExceptionClass = GetType().ToString(), ErrorType = type };
        }

        // Fields

        private const string possibleNamePrefix = "Welvalia";
        private const string possibleNameSuffix = "Exception";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// This "constructor marker" distinguishes the internal constructor for re-creation of WelvaliaExceptions
    /// and prevents public re-creation since this type has a private constructor.
    /// </summary>
    /// <remarks>DO NOT USE THIS CLASS. Use an appropriately annotated re-creation constructor.</remarks>
    public class ReCreateConstructorMarker_DoNotUseThisConstructor
    {
        /// <summary>
        /// Being private, this constructor means no instance can be created, so null is the only
        /// value that can be passed as the marker.
        /// </summary>
        private ReCreateConstructorMarker_DoNotUseThisConstructor()
        {
        }
    }
}
