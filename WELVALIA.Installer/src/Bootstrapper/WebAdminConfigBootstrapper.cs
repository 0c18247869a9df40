/*
 * Wraps WebAdminConfig for the web console administrator settings, following the GUI, validation,
 * prerequisite, MSI and apply steps used for the other config areas. Each ConfigEntry key carries
 * the feature it belongs to, and that feature is used to keep only values for the features being
 * installed. WebConsoleAdminCredentialsStatus gates the GUI step, and with None no entries are
 * offered at all. Values the user already typed in the GUI take priority over values read from the
 * product.
 */
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Config;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Installer.Bootstrapper
{
    /// <summary>
    /// Public boostrapper helper
    /// </summary>
    public static class WebAdminConfigBootstrapper
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Prepare the config to be shown in the installer GUI
        /// </summary>
        public static Dictionary<ConfigEntry, string> PrepareConfigForGui(List<string> features, InstallationModes installationMode, Dictionary<ConfigEntry, string> currentlyInGui, WebConsoleAdminCredentialsStatus webConsoleCredentialsStatus)
        {
            Logger.Trace("Bootstrapper: preparing config for GUI");
            // None short-circuits to an empty dictionary, so no web admin entries reach the GUI
            // from this method.
            if (webConsoleCredentialsStatus == WebConsoleAdminCredentialsStatus.None)
            {
                Logger.Trace("Bootstrapper: WebAdmin config not needed");
                return new Dictionary<ConfigEntry, string>();
            }

            Dictionary<ConfigEntry, string> configFromProductAndGui = WebAdminConfig.GetConfigFromProductForFeatures(features, installationMode);
            Dictionary<ConfigEntry, string> configForGui = new Dictionary<ConfigEntry, string>();
            foreach (KeyValuePair<ConfigEntry, string> kv in configFromProductAndGui)
            {
                string valueCurrentlyInGui;
                // Only keys the product offers for these features survive; GUI values for any
                // other keys are dropped. Example: if the product yields keys A and B and the GUI
                // holds A and C, the result has A from the GUI and B from the product.
                if (currentlyInGui.TryGetValue(kv.Key, out valueCurrentlyInGui))
                {
                    Logger.Trace("Value already seen in GUI, using value from GUI: {0}", kv.Key.EntryName);
                    configForGui[kv.Key] = valueCurrentlyInGui;
                }
                else
                {
                    Logger.Trace("Value not seen in GUI, using value from product: {0}", kv.Key.EntryName);
                    configForGui[kv.Key] = kv.Value;
                }
            }
            WebAdminConfig.FixConfig(configForGui);
            return configForGui;
        }

        public static Dictionary<ConfigEntry, string> ValidateConfigForGui(Dictionary<ConfigEntry, string> config, List<string> features, WebConsoleAdminCredentialsStatus webConsoleCredentialsStatus)
        {
            Logger.Trace("Bootstrapper: validating config in session for GUI");

            // Validation sees the whole dictionary, and the result is then filtered to entries
            // whose Feature is in the list. An empty features list therefore gives an empty
            // result.
            Dictionary<ConfigEntry, string> configFromValidation = WebAdminConfig.ValidateConfig(config, webConsoleCredentialsStatus);

            Dictionary<ConfigEntry, string> validatedConfigForFeatures = new Dictionary<ConfigEntry, string>();
            foreach (KeyValuePair<ConfigEntry, string> kv in configFromValidation)
            {
                if (features.Contains(kv.Key.Feature))
                {
                    validatedConfigForFeatures.Add(kv.Key, kv.Value);
                }
            }
            return validatedConfigForFeatures;
        }

        public static void ConfigurePrereqs(Dictionary<ConfigEntry, string> config, string installFolder, InstallationModes installationMode)
        {
            Logger.Trace("Bootstrapper: configuring prereqs");

            WebAdminConfig.FixConfig(config);
            // The feature list comes from the keys of the already fixed session config, so the
            // product read covers exactly the features that have entries.
            List<string> featuresToInstall = config.Select(kv => kv.Key.Feature).Distinct().ToList();
            Dictionary<ConfigEntry, string> configFromProduct = WebAdminConfig.GetConfigFromProductForFeatures(featuresToInstall, installationMode);

            WebAdminConfig.FixConfig(configFromProduct);
            WebAdminConfig.ConfigurePrereqs(config, configFromProduct);
        }

        public static Dictionary<string, string> PrepareVariablesForMsi(Dictionary<ConfigEntry, string> config, List<string> features, InstallationModes installationMode)
        {
            Logger.Trace("Bootstrapper: preparing variables for MSI");

            WebAdminConfig.FixConfig(config);
            Dictionary<string, string> variablesForMsi = new Dictionary<string, string>();
            foreach (ConfigEntry entry in WebAdminConfig.entriesForFeatures(features, installationMode))
            {
                // Indexing config throws KeyNotFoundException when an entry returned for these
                // features has no value, so config must hold all of them. A repeated SessionKey
                // would make Add throw.
                variablesForMsi.Add(entry.SessionKey, config[entry]);
            }

            return variablesForMsi;
        }

        public static void ApplyConfigToProduct(
            Dictionary<ConfigEntry, string> config,
            List<string> features, 
            List<string> featuresCurrentlyPresent, 
            string configFilePath, 
            InstallationModes installationMode, 
            IntegrationMode integrationMode,
            string installerUser
            )
        {
            // Forwards unchanged to WebAdminConfig; no FixConfig runs here, so the values are
            // applied as passed.
            WebAdminConfig.ApplyConfigToProduct(config, features, featuresCurrentlyPresent, configFilePath, installationMode, integrationMode, installerUser);
        }
    }
}
