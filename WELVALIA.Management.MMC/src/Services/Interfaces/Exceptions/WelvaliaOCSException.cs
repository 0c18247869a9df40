/*
 * Exceptions for OCS errors in three layers: abstract WelvaliaOCSException, abstract
 * WelvaliaOCSStorageException beneath it, and the concrete WelvaliaAdOCSStorageException, the only
 * one here that can be created directly. The abstract layers let callers catch every OCS failure,
 * or every OCS storage failure, in one clause.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public abstract class WelvaliaOCSException : WelvaliaException
    {
        protected WelvaliaOCSException()
        {
        }

        protected WelvaliaOCSException(string message)
            : base(message)
        {
        }

        protected WelvaliaOCSException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public abstract class WelvaliaOCSStorageException : WelvaliaOCSException
    {
        protected WelvaliaOCSStorageException()
        {
        }

        protected WelvaliaOCSStorageException(string message)
            : base(message)
        {
        }

        protected WelvaliaOCSStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaAdOCSStorageException : WelvaliaOCSStorageException
    {
        /// <summary>
        /// Passes no reason, so no Debug or stack-trace log is written.
        /// </summary>
        public WelvaliaAdOCSStorageException()
        {
        }

        public WelvaliaAdOCSStorageException(string message)
            : base(message)
        {
        }

        protected WelvaliaAdOCSStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
