using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Shared.Stubbed
{
    /// <summary>
    /// Base for stubs that can always be reached.
    /// </summary>
    public abstract class RetryableStubbedService : IRetryableService
    {
        /// <summary>
        /// Never fails, so retry logic around these stubs never retries.
        /// </summary>
        public bool Ping()
        {
            // Ping successful if not throwing any exceptions
            return true;
        }
    }
}
