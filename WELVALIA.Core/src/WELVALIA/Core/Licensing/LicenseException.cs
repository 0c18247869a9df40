/*
 * Exception for licensing failures, carrying only a message.
 */
using System;

namespace WELVALIA.Core.Licensing
{
    [Serializable]
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}
