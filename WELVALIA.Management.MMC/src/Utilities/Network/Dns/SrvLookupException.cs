/*
 * Signals a failed SRV lookup or an unknown machine domain as a fatal client exception that
 * carries only a message.
 */
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Utilities.Network.Dns
{
  public class SrvLookupException : WelvaliaFatalClientException
  {
    public SrvLookupException(string message) : base(message)
    { }
  }
}
