using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// Base of the services the core hosts; Ping answers once the service is up, so callers can
    /// probe it before retrying.
    /// </summary>
    public abstract class RetryableService : IRetryableService
    {
        public bool Ping()
        {
            return true;
        }
    }
}
