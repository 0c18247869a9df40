/*
 * Holds the credential provider's global switches and offline mode.
 * AllowWithNotPossibleCredentials is written to and read from JSON under the name
 * OfflineSMSDisabled.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using System;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Settings
{
    [Serializable]
    public class CredentialProviderGlobalSettings
    {
        public bool SafeModeEnabled { get; set; }

        public bool ScreenLockEnabled { get; set; }

        public bool UACEnabled { get; set; }

        public OfflineOTPMode OfflineMode { get; set; }

        [JsonProperty(PropertyName = "OfflineSMSDisabled")]
        public bool AllowWithNotPossibleCredentials { get; set; }

    }
}
