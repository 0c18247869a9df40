/*
 * Signals a failed SRV lookup as a fatal client exception carrying a message.
 */
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Services.Connector.SrvLookup
{
    public class SrvLookupException : WelvaliaFatalClientException
    {
        public SrvLookupException(string message) : base(message) { }
    }
}
