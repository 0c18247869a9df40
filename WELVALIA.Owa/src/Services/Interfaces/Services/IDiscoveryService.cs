/*
 * Contract with one operation returning ServiceDiscoveryInfo; it declares no fault contract.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Services
{
    [ServiceContract]
    public interface IDiscoveryService
    {
        [OperationContract]
        ServiceDiscoveryInfo Discover();
    }
}
