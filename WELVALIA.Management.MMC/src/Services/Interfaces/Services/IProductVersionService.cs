/*
 * WCF contract, inheriting Ping, with one parameterless operation that returns product version
 * state and reports failures as WelvaliaFault.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Services.Interfaces.Services {
    [ServiceContract]
    public interface IProductVersionService : IRetryableService {
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        ProductVersionState GetProductVersionState();
        
    }
}
