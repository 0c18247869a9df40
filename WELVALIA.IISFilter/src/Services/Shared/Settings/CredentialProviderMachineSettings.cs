/*
 * Holds one machine's credential provider flags together with its settings key and machine name.
 */
using System;

namespace WELVALIA.Services.Shared.Settings
{
    [Serializable]
    public class CredentialProviderMachineSettings
    {
        public bool AllowNon2FaUsers { get; set; }

        public bool Enabled { get; set; }

        public string SettingsKey { get; set; }

        public string MachineName { get; set; }
    }
}
