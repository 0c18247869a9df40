/*
 * Fatal client exception whose message states both the Authentication server version and the local
 * version. When the two differ, it also says which side to update.
 */
using System;
using System.Text;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaCompatibilityMismatchException : WelvaliaFatalClientException
    {
        public WelvaliaCompatibilityMismatchException(Version ourVersion, Version theirVersion)
            : base(CreateMessage(ourVersion, theirVersion))
        {
        }

        private static string CreateMessage(Version ourVersion, Version theirVersion)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("Incompatible Authentication server version. Authentication server version is {0} and this component version is {1}.", theirVersion, ourVersion);

            // Equal versions add no update hint, only the first sentence.
            if (ourVersion != theirVersion) {
                builder.Append(' ');
                // Example: ours 2.1 and theirs 3.0 give 'Please update this component.'; ours 3.0
                // and theirs 2.1 give 'Please update Authentication server.'.
                builder.Append("Please update " + (ourVersion < theirVersion ? "this component" : "Authentication server") + ".");
            }
            return builder.ToString();
        }

        protected WelvaliaCompatibilityMismatchException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
