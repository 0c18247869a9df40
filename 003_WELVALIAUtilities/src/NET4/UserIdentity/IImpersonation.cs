using System;

namespace WELVALIA.Utilities.NET4.UserIdentity
{
    /// <summary>
    /// Runs the current thread as another user until disposed.
    /// </summary>
    public interface IImpersonation : IDisposable
    {
    }
}
