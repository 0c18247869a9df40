/*
 * Implements IProductVersionService by returning ProductVersionState.Empty on every call, with
 * Ping inherited from the shared base class.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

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
