using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Shared.Settings;
using NLog;
using System;

namespace WELVALIA.ADFSAdapter {
    class MachineConfigManager {

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Returns null both when registration yields no settings and when it throws; callers must
        /// treat null as "no config" without telling the two apart.
        /// </summary>
        public MachineConfig GetMachineConfig() {
            try {
                var settings = ComponentRegistrationHelper.RegisterComponent<ADFSAdapterMachineSettings>(ComponentType.ADFSAdapter, null);
                if (settings != null) {
                    return new MachineConfig(settings);
                }
            } catch (Exception ex) {
                Logger.ErrorException("Error while loading machine config", ex);
            }
            return null;
        }

    }
}
