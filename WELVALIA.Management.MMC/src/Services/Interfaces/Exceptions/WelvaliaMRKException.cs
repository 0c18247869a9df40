/*
 * Exceptions for MRK errors in three layers: an abstract base, an abstract storage base, and the
 * concrete WelvaliaAdMRKStorageException that can be thrown. The abstract layers let callers catch
 * all MRK failures, or all MRK storage failures, in one clause.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    public abstract class WelvaliaMRKException : WelvaliaException
    {
        protected WelvaliaMRKException()
        {
        }

        protected WelvaliaMRKException(string message)
            : base(message)
        {
        }


        protected WelvaliaMRKException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public abstract class WelvaliaMRKStorageException : WelvaliaMRKException
    {
        protected WelvaliaMRKStorageException()
        {
        }

        protected WelvaliaMRKStorageException(string message)
            : base(message)
        {
        }


        protected WelvaliaMRKStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaAdMRKStorageException : WelvaliaMRKStorageException
    {
        /// <summary>
        /// Passes no reason, so the base skips its Debug and stack-trace logging.
        /// </summary>
        public WelvaliaAdMRKStorageException()
        {
        }

        public WelvaliaAdMRKStorageException(string message)
            : base(message)
        {
        }

        protected WelvaliaAdMRKStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
