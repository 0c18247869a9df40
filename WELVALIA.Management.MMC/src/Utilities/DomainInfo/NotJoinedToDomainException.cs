using System;

namespace WELVALIA.Utilities.DomainInfo
{
    /// <summary>
    /// Thrown by both domain sources when the machine has no domain.
    /// </summary>
    public class NotJoinedToDomainException : Exception
    {
        public NotJoinedToDomainException()
        {
        }
    }
}
