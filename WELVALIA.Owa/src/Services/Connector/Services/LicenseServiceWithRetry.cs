/*
 * Wraps an ILicensingService so activation, license-state, usage and notification calls each run
 * through the endpoint check and fault translation of AutoRetryableService. Every member forwards
 * its arguments unchanged to the current proxy, so results and flags such as forceUpdate mean
 * whatever the underlying service makes of them.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class LicenseServiceWithRetry : AutoRetryableService<ILicensingService>, ILicensingService
    {
        /// <summary>
        /// The service creator is called here, before any licensing call, to build the initial
        /// proxy.
        /// </summary>
        public LicenseServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction) { }

        public void Activate(string username, string password)
        {
            WithAllTheHelpICanGet(() => Service.Activate(username, password));
        }

        /// <summary>
        /// If both the cached and the re-discovered endpoints fail, the call still goes to the
        /// newly created proxy, and an EndpointNotFoundException from it becomes
        /// WelvaliaServerConnectionFailed.
        /// </summary>
        public LicenseStatus GetLicenseStateSummary(bool forceUpdate)
        {
            return WithAllTheHelpICanGet(() => Service.GetLicenseStateSummary(forceUpdate));
        }

        public LicenseState GetLicenseStateDetail(bool forceUpdate)
        {
            return WithAllTheHelpICanGet(() => Service.GetLicenseStateDetail(forceUpdate));
        }

        public LicenseInfo GetLicenseInfo()
        {
            return WithAllTheHelpICanGet(() => Service.GetLicenseInfo());
        }

        public UsageInfo GetUsageInfo(bool forceUpdate)
        {
            return WithAllTheHelpICanGet(() => Service.GetUsageInfo(forceUpdate));
        }

        public void NotifyUsersAdded(UsageInfo added)
        {
            WithAllTheHelpICanGet(() => Service.NotifyUsersAdded(added));
        }

        public void NotifyUsersRemoved(UsageInfo removed)
        {
            WithAllTheHelpICanGet(() => Service.NotifyUsersRemoved(removed));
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
