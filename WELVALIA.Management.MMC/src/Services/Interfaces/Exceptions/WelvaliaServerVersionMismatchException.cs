/*
 * Fatal client exception for a service version that is not supported.
 */
using System;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaServerVersionMismatchException : WelvaliaFatalClientException
    {
        /// <summary>
        /// The other side's version is named as unsupported and ours as expected; theirs 1.0 and
        /// ours 2.0 give 'The service version 1.0 is not supported; expected version 2.0'.
        /// </summary>
        public WelvaliaServerVersionMismatchException(Version ourVersion, Version theirVersion)
            : base(string.Format("The service version {0} is not supported; expected version {1}", theirVersion, ourVersion))
        {
        }

        protected WelvaliaServerVersionMismatchException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
