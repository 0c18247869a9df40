using WELVALIA.Core.PhoneNumber;
using WELVALIA.Services.Interfaces.DTOs;
using System.Collections.Generic;

namespace WELVALIA.Core.Notifications
{
    /// <summary>
    /// Only creates notifications having type with format Notification.Category.Number:SubType.
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Creates new notification based on available parameters
        /// </summary>
        /// <param name="type">Notification type in Notification.Category.Number:SubType</param>
        /// <param name="title">Title of notification</param>
        /// <param name="description">Description of notification</param>
        void AddNotification(string type, string title, string description);
        /// <summary>
        /// Builds a notification from a reporting event instead of from an explicit type string.
        /// </summary>
        void AddNotificationFromReportEvent(ReportEventDataSerializable eventData);
        /// <summary>
        /// Notifications are held back and sent later; forceNow sends the pending ones immediately.
        /// </summary>
        void SendOldNotifications(bool forceNow);

        /// <summary>
        /// Lists every notification type string this manager knows.
        /// </summary>
        List<string> GetAllTypes();
        /// <summary>
        /// Notifications may depend on the current license status passed in here.
        /// </summary>
        void UpdateLicenseState(LicenseStatus licenseState);
    }
}
