/*
 * Holds one machine's AD FS adapter flags, the machine's name and its settings key.
 * ADFSAdapterSettings stores these as the values of a dictionary that it serializes to JSON.
 */
using System;

namespace WELVALIA.Services.Shared.Settings
{
    [Serializable]
    public class ADFSAdapterMachineSettings
    {
        public bool AllowNon2FaUsers { get; set; }

        public bool Enabled { get; set; }

        public string SettingsKey { get; set; }

        public string MachineName { get; set; }
    }
}
