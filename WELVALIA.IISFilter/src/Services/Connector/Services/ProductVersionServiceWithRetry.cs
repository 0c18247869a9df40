/*
 * Forwards the single product version state query to the IProductVersionService behind the
 * AutoRetryableService base, wrapped as a lambda for WithAllTheHelpICanGet, and returns the inner
 * result unchanged.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class ProductVersionServiceWithRetry : AutoRetryableService<IProductVersionService>, IProductVersionService
    {
        public ProductVersionServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public ProductVersionState GetProductVersionState()
        {
            return WithAllTheHelpICanGet(() => Service.GetProductVersionState());
        }
    }
}
