using System;

namespace WELVALIA.Utilities.Exceptions
{
    /// <summary>
    /// Carries only a message.
    /// </summary>
    public class DnsException : Exception
    {
        public DnsException(string message)
            : base(message)
        {
        }
    }
}
