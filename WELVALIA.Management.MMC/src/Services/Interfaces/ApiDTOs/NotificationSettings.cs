using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// CoreSettings notification settings.
    /// </summary>
    [DataContract]
    public class NotificationSettings
    {
        /// <summary>
        /// Notifications global switch.
        /// </summary>
        [DataMember, Description("Notifications global switch.")]
        public bool? enabled { get; set; }

        /// <summary>
        /// Notification types enabled.
        /// </summary>
        [DataMember, Description("Notification types enabled.")]
        public List<string> enabledTypes { get; set; }

        /// <summary>
        /// Email address receiving notifications.
        /// </summary>
        [DataMember, Description("Email address receiving notifications.")]
        public string emailTarget { get; set; }

        /// <summary>
        /// How often can a notification be sent (in minutes).
        /// </summary>
        [DataMember, Description("How often can a notification be sent (in minutes).")]
        public int throttling { get; set; }

        /// <summary>
        /// Serialized without a Description, so it appears in the data contract but carries no text
        /// in the API documentation. Since it is a non-nullable int, an absent value deserializes
        /// as 0.
        /// </summary>
        [DataMember]
        public int licenseState { get; set; }
        /// <summary>
        /// Same rules as licenseState: it is serialized, has no description, and defaults to 0 when
        /// absent.
        /// </summary>
        [DataMember]
        public int licenseRandom { get; set; }
    }
}
