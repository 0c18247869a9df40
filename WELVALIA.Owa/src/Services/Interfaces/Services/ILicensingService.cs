/*
 * WCF contract for license handling: activation with credentials, queries for license state,
 * license info and usage, and notices of users added or removed. Each operation can return a typed
 * WelvaliaFault to the caller.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Services.Interfaces.Services
{
    [ServiceContract]
    public interface ILicensingService : IRetryableService
    {
        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void Activate(string username, string password);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        LicenseStatus GetLicenseStateSummary(bool forceUpdate);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        LicenseState GetLicenseStateDetail(bool forceUpdate);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        LicenseInfo GetLicenseInfo();

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        UsageInfo GetUsageInfo(bool forceUpdate);

        /// <summary>
        /// Added and removed users are both reported as UsageInfo, so the direction of the change
        /// is set only by which operation is called.
        /// </summary>
        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void NotifyUsersAdded(UsageInfo added);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        void NotifyUsersRemoved(UsageInfo removed);

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        bool IsActivated();

        [OperationContract, FaultContract(typeof(WelvaliaFault))]
        LicenseInfo UpdateLicenseInfo();
    }
}
