/*
 * WCF contract, inheriting Ping, that reads one setting by scope and key; the scope travels on the
 * wire under the name component.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Services.Interfaces.Services {
    [ServiceContract]
    public interface ISettingsService: IRetryableService {
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        DTOs.Setting GetSetting([MessageParameter(Name = "component")] string scope, string key);
        
    }
}
