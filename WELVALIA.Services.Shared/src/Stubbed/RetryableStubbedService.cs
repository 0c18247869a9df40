/*
 * Base for the stubs; Ping always answers true without any check.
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
