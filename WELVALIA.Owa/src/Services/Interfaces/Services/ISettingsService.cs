/*
 * WCF contract for settings grouped by component: read or write one value by component and key,
 * list a component's settings, or list the component names.
 */
using System.Collections.Generic;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Services.Interfaces.Services
{
    [ServiceContract]
    public interface ISettingsService : IRetryableService
    {
        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        Setting GetSetting(string component, string key);

        /// <summary>
        /// SetSetting returns nothing but is two-way, so a failure comes back to the caller as a
        /// WelvaliaFault.
        /// </summary>
        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void SetSetting(string component, string key, string value);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        List<Setting> GetSettings(string component);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        List<string> GetComponents();
    }
}
