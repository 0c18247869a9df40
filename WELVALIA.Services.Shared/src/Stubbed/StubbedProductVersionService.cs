/*
 * Always reports ProductVersionState.Empty, with Ping inherited from the stub base that always
 * answers true.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
  public class StubbedProductVersionService : RetryableStubbedService, IProductVersionService
  {
    public ProductVersionState GetProductVersionState()
    {
      return ProductVersionState.Empty;
    }
  }
}
