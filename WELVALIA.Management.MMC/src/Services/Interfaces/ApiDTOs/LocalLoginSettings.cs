/*
 * Holds local OS login switches for second-factor prompts and offline behavior as a data contract.
 * Every member is nullable, so a message can leave any setting absent.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    /// <summary>
    /// Settings related to the authentication of a user in the local OS.
    /// </summary>
    [DataContract]
    public class LocalLoginSettings
    {
        [DataMember]
        [Description("Enable 2FA in safe mode.")]
        public bool? SafeModeEnabled { get; set; }

        [DataMember]
        [Description("Enable 2FA if already authenticated and only unlocking the screen.")]
        public bool? ScreenLockEnabled { get; set; }

        [DataMember]
        [Description("Enable 2FA if authenticating using the UAC dialog.")]
        public bool? UACEnabled { get; set; }

        /// <summary>
        /// The codes in the description must stay in step with OfflineOTPMode's values if that enum
        /// changes.
        /// </summary>
        [DataMember]
        [Description("How to behave if Authentication server is not reachable: 0 - perform 2FA login using offline cache, 1 - always allow access, 2 - always deny access.")]
        public OfflineOTPMode? OfflineMode { get; set; }

        [DataMember]
        [Description("If to allow access in offline mode for a user which has only such authentication types enabled which cannot be used in offline mode (SMS, push).")]
        public bool? AllowWithNotPossibleCredentials { get; set; }

        /// <summary>
        /// A plain int, so nothing here rejects zero or negative counts.
        /// </summary>
        [DataMember]
        [Description("Count of next OTPs sent to the client after successful authentication.")]
        public int? OfflineOtpsCountSetting { get; set; }
    }
}
