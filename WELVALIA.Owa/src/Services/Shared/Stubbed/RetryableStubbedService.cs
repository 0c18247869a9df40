/*
 * Stub base whose Ping reports success without checking anything.
 */
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Shared.Stubbed
{
    public abstract class RetryableStubbedService : IRetryableService
    {
        public bool Ping()
        {
            return true;
        }
    }


}
