/*
 * Forwards master recovery key requests to the IMrkManagementService behind the
 * AutoRetryableService base through WithAllTheHelpICanGet. Only
 * GetMasterRecoveryKeyAndInvalidateAfterLogin is forwarded, with its nullable MrkComponent passed
 * through as given. GetMasterRecoveryKey throws InvalidOperationException without reaching the
 * service.
 */
using System;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class MrkManagementServiceWithRetry : AutoRetryableService<IMrkManagementService>, IMrkManagementService
    {
        public MrkManagementServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public MRKwc GetMasterRecoveryKey(string userName, string computerName, MrkComponent mrkComponent)
        {
            throw new InvalidOperationException();
        }

        public MRKwc GetMasterRecoveryKeyAndInvalidateAfterLogin(string userName, string computerKey, MrkComponent? mrkComponent)
        {
            return WithAllTheHelpICanGet(() => Service.GetMasterRecoveryKeyAndInvalidateAfterLogin(userName, computerKey, mrkComponent));
        }
    }
}
