namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// This base is abstract and cannot be rebuilt itself; faults name a concrete hard-token
    /// subclass.
    /// </summary>
    public abstract class WelvaliaHardTokenException : WelvaliaException
    {
        /// <summary>
        /// Writes no log entry, because it does not pass a reason to WelvaliaException.
        /// </summary>
        protected WelvaliaHardTokenException()
        {
        }

        protected WelvaliaHardTokenException(string message)
            : base(message)
        {
        }

        protected WelvaliaHardTokenException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// The error identifier is "HardTokenNotFound".
    /// </summary>
    public class WelvaliaHardTokenNotFoundException : WelvaliaHardTokenException
    {
        /// <summary>
        /// For internal use. Use <see cref="Construct"/> to create an exception.
        /// </summary>
        [System.Obsolete("Only for testing. Use Construct method that accepts hard token serial number instead.")]
        public WelvaliaHardTokenNotFoundException()
            : base("Hard token does not exist.")
        {
        }

        /// <summary>
        /// Use this form only when the serial number is not known; otherwise Construct gives the
        /// standard text.
        /// </summary>
        public WelvaliaHardTokenNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Use to construct an exception with predefined message.
        /// </summary>
        /// <param name="hardTokenSerialNumber">Serial number of hard token that was not found.</param>
        public static WelvaliaHardTokenNotFoundException Construct(string hardTokenSerialNumber)
        {
            // A null serial number is shown as the text NULL, so the message is never left with
            // empty quotes.
            return new WelvaliaHardTokenNotFoundException(
                string.Format("Hard token with serial number '{0}' does not exist.", hardTokenSerialNumber ?? "NULL"));
        }

        protected WelvaliaHardTokenNotFoundException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// The error identifier is "HardTokenAlreadyExists".
    /// </summary>
    public class WelvaliaHardTokenAlreadyExistsException : WelvaliaHardTokenException
    {
        /// <summary>
        /// For internal use. Use <see cref="Construct"/> to create an exception.
        /// </summary>
        [System.Obsolete("Only for testing. Use Construct method that accepts hard token serial number instead.")]
        public WelvaliaHardTokenAlreadyExistsException()
            : base("Hard token already exists.")
        {
        }

        /// <summary>
        /// Takes free text for callers that need their own wording.
        /// </summary>
        public WelvaliaHardTokenAlreadyExistsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Use to construct an exception with predefined message.
        /// </summary>
        /// <param name="hardTokenSerialNumber">Serial number of hard token that already exists.</param>
        public static WelvaliaHardTokenAlreadyExistsException Construct(string hardTokenSerialNumber)
        {
            // A null serial number is shown as NULL in the message.
            return new WelvaliaHardTokenAlreadyExistsException(
                string.Format("Hard token with serial number '{0}' already exists.", hardTokenSerialNumber ?? "NULL"));
        }

        protected WelvaliaHardTokenAlreadyExistsException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// The error identifier is "HardTokenAlreadyAssigned".
    /// </summary>
    public class WelvaliaHardTokenAlreadyAssignedException : WelvaliaHardTokenException
    {
        /// <summary>
        /// For internal use. Use <see cref="Construct"/> to create an exception.
        /// </summary>
        [System.Obsolete("Only for testing. Use Construct method that accepts hard token serial number instead.")]
        public WelvaliaHardTokenAlreadyAssignedException()
            : base("Hard token has already been assigned.")
        {
        }

        /// <summary>
        /// Free-text form for callers with their own wording.
        /// </summary>
        public WelvaliaHardTokenAlreadyAssignedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Use to construct an exception with predefined message.
        /// </summary>
        /// <param name="hardTokenSerialNumber">Serial number of hard token that has already been assigned.</param>
        public static WelvaliaHardTokenAlreadyAssignedException Construct(string hardTokenSerialNumber)
        {
            // With no null fallback here, a null serial number is formatted as empty quotes: ''.
            return new WelvaliaHardTokenAlreadyAssignedException(
                string.Format("Hard token with serial number '{0}' has already been assigned.", hardTokenSerialNumber));
        }

        protected WelvaliaHardTokenAlreadyAssignedException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Abstract storage branch of the hard-token errors; only concrete storage subclasses can cross
    /// the boundary.
    /// </summary>
    public abstract class WelvaliaHardTokenStorageException : WelvaliaHardTokenException
    {
        protected WelvaliaHardTokenStorageException()
        {
        }

        protected WelvaliaHardTokenStorageException(string message)
            : base(message)
        {
        }

        protected WelvaliaHardTokenStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// The error identifier is "AdHardTokenStorage".
    /// </summary>
    public class WelvaliaAdHardTokenStorageException : WelvaliaHardTokenStorageException
    {
        /// <summary>
        /// Leaves Message as the default System.Exception text and writes no log entry.
        /// </summary>
        public WelvaliaAdHardTokenStorageException()
        {
        }

        public WelvaliaAdHardTokenStorageException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Needed so GetException can rebuild this storage error on the client.
        /// </summary>
        protected WelvaliaAdHardTokenStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
