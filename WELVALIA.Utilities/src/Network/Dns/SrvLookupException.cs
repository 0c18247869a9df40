/*
 * Exception for failed SRV lookups or domain resolution, carrying a message.
 */
using System.Net;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Utilities.Network.Dns {
	public class SrvLookupException : WelvaliaFatalClientException {
		public SrvLookupException(string message) : base(message) {
		}
	}
}
