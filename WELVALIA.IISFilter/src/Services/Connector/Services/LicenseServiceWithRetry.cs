/*
 * Forwards licensing calls to the ILicensingService behind the AutoRetryableService base, each
 * wrapped as a lambda for WithAllTheHelpICanGet. Activate, the two license-state queries,
 * IsActivated and UpdateLicenseInfo are forwarded. GetLicenseInfo, GetUsageInfo and both
 * user-count notifications throw InvalidOperationException, so license information is obtained
 * here only through UpdateLicenseInfo.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class LicenseServiceWithRetry : AutoRetryableService<ILicensingService>, ILicensingService
    {
        public LicenseServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public void Activate(string username, string password)
        {
            // The username and password are captured by the lambda and passed to the inner service
            // unchanged.
            WithAllTheHelpICanGet(() => Service.Activate(username, password));
        }

        public LicenseStatus GetLicenseStateSummary(bool forceUpdate)
        {
            // forceUpdate is passed through untouched, and any effect it has depends on the inner
            // service.
            return WithAllTheHelpICanGet(() => Service.GetLicenseStateSummary(forceUpdate));
        }

        public LicenseState GetLicenseStateDetail(bool forceUpdate)
        {
            return WithAllTheHelpICanGet(() => Service.GetLicenseStateDetail(forceUpdate));
        }

        public LicenseInfo GetLicenseInfo()
        {
            throw new System.InvalidOperationException();
        }

        public UsageInfo GetUsageInfo(bool forceUpdate)
        {
            throw new System.InvalidOperationException();
        }

        public void NotifyUsersAdded(UsageInfo added)
        {
            throw new System.InvalidOperationException();
        }

        public void NotifyUsersRemoved(UsageInfo removed)
        {
            throw new System.InvalidOperationException();
        }

        public bool IsActivated()
        {
            return WithAllTheHelpICanGet(() => Service.IsActivated());
        }

        public LicenseInfo UpdateLicenseInfo()
        {
            return WithAllTheHelpICanGet(() => Service.UpdateLicenseInfo());
        }
    }
}
