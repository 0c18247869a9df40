using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Services.Interfaces.Services {
    // In WCF, OperationContractAttribute indicates which methods should be 
    // exposed through the service interface, while ServiceContractAttribute specifies 
    // what should be exposed through the endpoints. 
    [ServiceContract]
    public interface INtlmProxyService {
        /// <summary>
        /// Failures reach clients as typed WelvaliaFault messages rather than as generic WCF
        /// faults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        AuthResult NtlmAuthenticate(CoreAuthParameters authParameters, string domain);
    }
}
