/*
 * WCF contract with one operation that returns discovery information for a client component; the
 * nullable component and compatibility arguments can be null.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Services {
    [ServiceContract]
    public interface IDiscoveryService {
        [OperationContract]
        ServiceDiscoveryInfo Discover(
            CompatibilityComponent? clientComponent,
            string componentType,
            string clientComponentVersion,
            int? clientComponentCompatibility);
    }
}
