using WELVALIA.Core.Notifications;
using WELVALIA.Core.Services;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using WELVALIA.Core.Storage;
using System.Drawing;
using WELVALIA.Core.Email;
using WELVALIA.Core.SettingsAccess;

namespace WELVALIA.Core.Messaging
{
    /// <summary>
    /// Validates and delivers provisioning messages by SMS or email, depending on the MessageType.
    /// </summary>
    public interface IMessageSender
    {
        /// <summary>
        /// Checks provisioning parameters
        /// </summary>
        /// <param name="userName">user nam</param>
        /// <param name="phoneNumber">phone number</param>
        /// <param name="email">email</param>
        /// <param name="type">delivery method</param>
        void CheckUserProperties(string userName, string phoneNumber, string email, MessageType type);

        /// <summary>
        /// Checks whether phone number is used by selected delivery method
        /// </summary>
        /// <param name="type">delivery method</param>
        /// <returns>whether phone number is used by selected delivery method</returns>
        bool DeliveryOptionsUsePhoneNumber(MessageType type);

        /// <summary>
        /// Checks whether email is used by selected delivery method
        /// </summary>
        /// <param name="type">delivery method</param>
        /// <returns>whether email is used by selected delivery method</returns>
        bool DeliveryOptionsUseEmail(MessageType type);

        /// <summary>
        /// Log sent message
        /// </summary>
        /// <param name="realm">realm name</param>
        /// <param name="userName">user name</param>
        /// <param name="message">sent message</param>
        /// <param name="type">provisioning type</param>
        /// <param name="parameter">SMS sender</param>
        /// <param name="email">email</param>
        /// <param name="displayName">display name</param>
        /// <param name="qrCode">qr code (provisioning by email only)</param>
        void SendMessage(RealmKey realm, string userName, string phoneNumber, string message, MessageType type, string parameter, string email, string displayName, Bitmap qrCode);

        /// <summary>
        /// Shows whether provisioning is configured to go by email.
        /// </summary>
        bool ProvisioningByEmail();
    }
}
