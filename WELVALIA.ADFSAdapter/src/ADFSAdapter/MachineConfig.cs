/*
 * Wraps an ADFSAdapterMachineSettings object and exposes only its Enabled, AllowNon2FaUsers and
 * SettingsKey values, all read-only. It is built either from an existing settings object, which
 * must not be null, or from a machine name and settings key. In the second case both flags start
 * as true. ToMachineSettings hands back the wrapped instance itself, so changes made through it
 * show up in these properties.
 */
using WELVALIA.Services.Shared.Settings;
using System;

namespace WELVALIA.ADFSAdapter
{
    /// <summary>
    /// this is a wrapper on <see cref="ADFSAdapterMachineSettings"/>, 
    /// could use that directly, but this one has less elements, and
    /// can be mocked for testing
    /// </summary>
    class MachineConfig
    {
        private readonly ADFSAdapterMachineSettings _machineSettings;

        public MachineConfig(ADFSAdapterMachineSettings machineSettings)
        {
            if(machineSettings == null)
            {
                throw new ArgumentNullException("machineSettings");
            }
            _machineSettings = machineSettings;
        }

        public MachineConfig(string machineName, string settingsKey)
        {
            _machineSettings = new ADFSAdapterMachineSettings()
            {
                MachineName = machineName,
                SettingsKey = settingsKey,
                Enabled = true,
                AllowNon2FaUsers = true,
            };
        }

        public bool Enabled { get { return _machineSettings.Enabled; } }

        public bool AllowNon2FaUsers { get { return _machineSettings.AllowNon2FaUsers; } }

        public string SettingsKey { get { return _machineSettings.SettingsKey; } }

        public ADFSAdapterMachineSettings ToMachineSettings()
        {
            return _machineSettings;
        }
    }
}
