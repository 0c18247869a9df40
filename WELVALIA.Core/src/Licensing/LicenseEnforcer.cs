/*
 * Decides whether sign-in and user-management operations may go ahead under the current licence
 * status. Each public assert method gets a status summary from the licensing service through
 * GetLicenseState. That call also forwards the status to the notification manager, then passes it
 * to a private check that logs and throws for blocked states. The class keeps no state beyond the
 * two injected services, so every check reflects what the service returns at that moment.
 */
using WELVALIA.Services.Interfaces.DTOs;
using NLog;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Core.Notifications;

namespace WELVALIA.Core.Licensing
{
    public class LicenseEnforcer
    {
        /// <summary>
        /// This is a static logger shared by all instances. Every blocked check writes an error
        /// here before it throws.
        /// </summary>
        private static Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly ILicensingService _licensingService;
        private readonly INotificationManager _notificationManager;

        /// <summary>
        /// The notification manager may be null, because GetLicenseState skips it in that case. The
        /// licensing service is used without a null check by every public method.
        /// </summary>
        public LicenseEnforcer(ILicensingService licensingService, INotificationManager notificationManager)
        {
            _licensingService = licensingService;
            _notificationManager = notificationManager;
        }

        /// <summary>
        /// Returns true when the licensing service does not report itself as offline. It reads the
        /// flag directly and does not fetch a license state.
        /// </summary>
        public bool LicenseNotOffline()
        {
            return !_licensingService.Offline;
        }

        public LicenseStatus GetLicenseState()
        {
            // Passes forceUpdate: false, so whether the summary is refreshed is left to the
            // licensing service.
            var state = _licensingService.GetLicenseStateSummary(forceUpdate: false);

            // Update notification manager with new state
            if (_notificationManager != null)
                _notificationManager.UpdateLicenseState(state);

            return state;
        }

        /// <summary>
        /// Fetches the state again on every call, so each assert also updates the notification
        /// manager.
        /// </summary>
        public void AssertLicenseAllowsAuthentication()
        {
            AssertLicenseAllowsAuthentication_Internal(GetLicenseState());
        }

        /// <summary>
        /// Expired states only log here and sign-in still goes ahead. Only Disabled, NotActivated
        /// and Deactivated throw. ViolationLimitedFunctionality is allowed for sign-in but blocked for
        /// user management.
        /// </summary>
        private void AssertLicenseAllowsAuthentication_Internal(LicenseStatus licenseState)
        {
            // Both violation levels only log and then fall through. A status has one value, so
            // none of the throwing checks below can match after this, and the method returns
            // normally. Example: ViolationLimitedFunctionality logs the expiry message and sign-in
            // proceeds.
            if (licenseState == LicenseStatus.ViolationFullFunctionality || licenseState == LicenseStatus.ViolationLimitedFunctionality)
            {
                Logger.Error("Your subscription has expired. Please renew your subscription to ensure continued operation.");
            }

            if (licenseState == LicenseStatus.Disabled)
            {
                Logger.Error("Error during authentication: Your subscription has been disabled. Please renew your subscription to enable authentication.");
                // The exception carries the status, so callers can tell which of the three blocked
                // states stopped sign-in.
                throw new WelvaliaLicenseDisabledException(licenseState);
            }

            if (licenseState == LicenseStatus.NotActivated)
            {
                Logger.Error("Error during authentication: Your subscription has not been activated. Please activate your subscription to enable authentication.");
                throw new WelvaliaLicenseDisabledException(licenseState);
            }

            if (licenseState == LicenseStatus.Deactivated)
            {
                Logger.Error("Error during authentication: Your subscription has been deactivated. Please reactivate your subscription to enable authentication.");
                throw new WelvaliaLicenseDisabledException(licenseState);
            }
        }

        /// <summary>
        /// Follows the same fetch-and-notify path as the sign-in assert, but uses the stricter
        /// check below.
        /// </summary>
        public void AssertLicenseAllowsUserManagement()
        {
            AssertLicenseAllowsUserManagement_Internal(GetLicenseState());
        }

        /// <summary>
        /// This is stricter than the sign-in check. Once the grace period has passed it throws
        /// WelvaliaLicenseLimitedException, not the disabled exception, so callers can tell limited
        /// mode apart from a blocked subscription.
        /// </summary>
        private void AssertLicenseAllowsUserManagement_Internal(LicenseStatus licenseState)
        {
            // Each check matches exactly one status, so their order does not change the outcome.
            // Ok, Warning and ViolationFullFunctionality pass through without logging.
            if (licenseState == LicenseStatus.NotActivated)
            {
                Logger.Error("Error during user management: subscription has not been activated. Please activate your subscription to enable user management.");
                throw new WelvaliaLicenseDisabledException(licenseState);
            }

            if (licenseState == LicenseStatus.Deactivated)
            {
                Logger.Error("Error during user management: subscription has been deactivated. Please reactivate your subscription to enable user management.");
                throw new WelvaliaLicenseDisabledException(licenseState);
            }

            if (licenseState == LicenseStatus.Disabled)
            {
                Logger.Error("Error during user management: subscription has been disabled. Please renew your subscription to enable user management.");
                throw new WelvaliaLicenseDisabledException(licenseState);
            }

            if (licenseState == LicenseStatus.ViolationLimitedFunctionality)
            {
                Logger.Error("Error during user management: subscription is in a limited functionality state. Please renew your subscription to enable user management.");
                // Unlike the other throws, no status is passed here, since this exception is only
                // raised for ViolationLimitedFunctionality.
                throw new WelvaliaLicenseLimitedException();
            }
        }
    }
}
