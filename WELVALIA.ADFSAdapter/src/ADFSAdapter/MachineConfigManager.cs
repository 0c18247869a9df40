/*
 * Registers this machine as an ADFS component through ComponentRegistrationHelper and turns the
 * returned settings into a MachineConfig. Any exception is logged and swallowed. Both a failure
 * and missing settings yield null, so callers must handle a null result.
 */
using WELVALIA.Constants;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Shared.Settings;
using NLog;
using System;

namespace WELVALIA.ADFSAdapter {
    class MachineConfigManager {

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();


        public MachineConfig GetMachineConfig() {
            try {
                var registration = ComponentRegistrationHelper.RegisterComponent(DefaultComponentTypes.ADFS, null, true, null);
                if (registration?.Settings != null) {
                    // Only the two flags are copied; MachineName and SettingsKey are left unset on
                    // the new settings object.
                    return new MachineConfig(new ADFSAdapterMachineSettings {
                        Enabled = registration.Settings.Enabled.Value,
                        AllowNon2FaUsers = registration.Settings.AllowNon2FaUsers.Value,
                    });
                }
            } catch (Exception ex) {
                Logger.ErrorException("Error while loading machine config", ex);
            }
            return null;
        }

    }
}
