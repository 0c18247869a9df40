/*
 * Bridges the installer GUI, the prerequisite checks and the MSI session to ComputerConfig for
 * computer-level settings. Every step works on a dictionary keyed by ConfigEntry. Values are read
 * from the config file for the GUI, validated, used to configure prerequisites, flattened to
 * session-key strings for the MSI, and finally applied to the machine. Most steps pass their
 * dictionary through ComputerConfig.FixConfig before using it. The integration helpers decide from
 * the feature lists and IntegrationMode whether integration settings must be gathered.
 */
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using NLog;
using System.Collections.Generic;
using System.Linq;

using Utils = WELVALIA.Utilities.ServiceUtils;

namespace WELVALIA.Installer.Bootstrapper
{
    public static class ComputerConfigBootstrapper
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Copies every entry read from the config file into a new dictionary, so values already
        /// typed in the GUI are not consulted here. FixConfig then runs on the copy only, not on
        /// the dictionary returned by GetConfigForComputer.
        /// </summary>
        public static Dictionary<ConfigEntry, string> PrepareConfigForGui(string configFilePath)
        {
            Logger.Trace("Bootstrapper: preparing computer config for GUI");

            Dictionary<ConfigEntry, string> configFromProduct = ComputerConfig.GetConfigForComputer(configFilePath);
            Dictionary<ConfigEntry, string> configForGui = new Dictionary<ConfigEntry, string>();
            foreach (KeyValuePair<ConfigEntry, string> kv in configFromProduct)
            {
                Logger.Trace("Value not seen in GUI, using value from computer: {0}", kv.Key.EntryName);
                configForGui[kv.Key] = kv.Value;
            }
            ComputerConfig.FixConfig(configForGui);
            return configForGui;
        }

        public static Dictionary<ConfigEntry, string> ValidateConfigForGui(Dictionary<ConfigEntry, string> config)
        {
            Logger.Trace("Bootstrapper: validating computer config in session for GUI");

            return ComputerConfig.ValidateConfig(config);
        }

        public static void ConfigurePrereqs(Dictionary<ConfigEntry, string> config, string configFilePath)
        {
            Logger.Trace("Bootstrapper: configuring prereqs (computer)");

            // The caller's dictionary is fixed first, and a separately fixed fresh read from the
            // config file goes alongside it to ComputerConfig.ConfigurePrereqs.
            ComputerConfig.FixConfig(config);

            List<string> featuresToInstall = config.Select(kv => kv.Key.Feature).Distinct().ToList();
            var configFromProduct = ComputerConfig.GetConfigForComputer(configFilePath);

            ComputerConfig.FixConfig(configFromProduct);
            ComputerConfig.ConfigurePrereqs(config, configFromProduct);
        }

        public static Dictionary<string, string> PrepareVariablesForMsi(Dictionary<ConfigEntry, string> config)
        {
            Logger.Trace("Bootstrapper: preparing variables for MSI (computer)");
            ComputerConfig.FixConfig(config);
            var variablesForMsi = new Dictionary<string, string>();
            // Walks ComputerConfig.entries rather than the dictionary, so the output follows that
            // list and skips keys the list lacks. Entries absent from config are left out instead
            // of throwing, but a repeated SessionKey would make Add throw.
            foreach (ConfigEntry entry in ComputerConfig.entries)
            {
                if (config.ContainsKey(entry))
                {
                    variablesForMsi.Add(entry.SessionKey, config[entry]);
                }
            }
            return variablesForMsi;
        }

        public static bool GetIntegrationConfigNeeded(List<string> featuresToInstall, List<string> featuresCurrentlyPresent, IntegrationMode integrationMode)
        {
            // Integration config is needed only in Database mode, and only when the change adds a
            // feature that needs it.
            var needIntegrationConfig = integrationMode == IntegrationMode.Database;
            // The helper runs before the mode check because && evaluates left to right. In any
            // mode other than Database the result is false, whatever the helper returns.
            return PrereqUtils.AddingFeaturesNeedingIntegrationConfig(featuresToInstall, featuresCurrentlyPresent) && 
                needIntegrationConfig;
        }

        public static bool PrepareIntegrationConfigNeededForMsi(List<string> featuresToInstall, List<string> featuresCurrentlyPresent, IntegrationMode integrationMode)
        {
            // Gives the same answer as GetIntegrationConfigNeeded and logs it together with the
            // name of the MSI property before returning it.
            bool integrationConfigNeeded = GetIntegrationConfigNeeded(featuresToInstall, featuresCurrentlyPresent, integrationMode);
            Logger.Trace("Setting the need to config ALRILIX integration - {0}: {1}", "ALRILIX_INTEGRATION_CONFIG_NEEDED", integrationConfigNeeded);
            return integrationConfigNeeded;
        }

        public static void ApplyConfigToComputer(
            Dictionary<ConfigEntry, string> config,
            string configFilePath,
            bool includeServiceAccount,
            IntegrationMode integrationMode,
            string installerUser
            )
        {
            // Forwards unchanged to ComputerConfig; no FixConfig runs here, so the dictionary is
            // applied as the caller holds it.
            ComputerConfig.ApplyConfigToComputer(config, configFilePath, includeServiceAccount, integrationMode, installerUser);
        }
    }
}
