/*
 * Wraps ElasticsearchConfig for the search service settings, using the same GUI, validation,
 * prerequisite and MSI steps as the other config areas. It adds a final step that reconfigures the
 * installed Elasticsearch service before handing the config to the product. The GUI step merges
 * product values with those already typed in the GUI and returns nothing when
 * ElasticsearchConfigStatus is None. The final step runs only when the Elasticsearch feature is
 * selected and a user name is present. It then recomputes the address entry, prepares settings in
 * the install directory, stops and restarts the service, and applies the settings. Failures in
 * that sequence are logged and do not stop the call.
 */
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Config;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utils = WELVALIA.Utilities.ServiceUtils;

namespace WELVALIA.Installer.Config
{
    class ElasticsearchConfigBootstrapper
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static Dictionary<ConfigEntry, string> PrepareConfigForGui(List<string> features, InstallationModes installationMode, Dictionary<ConfigEntry, string> currentlyInGui, ElasticsearchConfigStatus elasticsearchConfigStatus)
        {
            Logger.Trace("Bootstrapper: preparing config for GUI");

            // With status None the GUI receives no Elasticsearch entries, and later steps see none
            // unless the caller adds them.
            if (elasticsearchConfigStatus == ElasticsearchConfigStatus.None)
            {
                Logger.Trace("Bootstrapper: Elasticsearch config not needed");
                return new Dictionary<ConfigEntry, string>();
            }

            Dictionary<ConfigEntry, string> configFromProductAndGui = ElasticsearchConfig.GetConfigFromProductForFeatures(features, installationMode);
            Dictionary<ConfigEntry, string> configForGui = new Dictionary<ConfigEntry, string>();
            foreach (KeyValuePair<ConfigEntry, string> kv in configFromProductAndGui)
            {
                string valueCurrentlyInGui;
                // The product's keys decide which entries exist, and GUI values win for keys
                // already seen. FixConfig then runs on the merged result.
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
            ElasticsearchConfig.FixConfig(configForGui);
            return configForGui;
        }

        public static Dictionary<ConfigEntry, string> ValidateConfigForGui(Dictionary<ConfigEntry, string> config, List<string> features, ElasticsearchConfigStatus elasticsearchConfigStatus)
        {
            Logger.Trace("Bootstrapper: validating config in session for GUI");

            // The feature filter runs after validation, so the returned dictionary holds only
            // entries for features in the list. An empty list yields an empty result.
            Dictionary<ConfigEntry, string> configFromValidation = ElasticsearchConfig.ValidateConfig(config, elasticsearchConfigStatus);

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

            ElasticsearchConfig.FixConfig(config);
            // Features are taken from the fixed session config's keys, so the product read and the
            // prerequisites cover only features that have entries.
            List<string> featuresToInstall = config.Select(kv => kv.Key.Feature).Distinct().ToList();
            Dictionary<ConfigEntry, string> configFromProduct = ElasticsearchConfig.GetConfigFromProductForFeatures(featuresToInstall, installationMode);

            ElasticsearchConfig.FixConfig(configFromProduct);
            ElasticsearchConfig.ConfigurePrereqs(config, configFromProduct);
        }

        public static Dictionary<string, string> PrepareVariablesForMsi(Dictionary<ConfigEntry, string> config, List<string> features, InstallationModes installationMode)
        {
            Logger.Trace("Bootstrapper: preparing variables for MSI");

            ElasticsearchConfig.FixConfig(config);
            Dictionary<string, string> variablesForMsi = new Dictionary<string, string>();
            foreach (ConfigEntry entry in ElasticsearchConfig.entriesForFeatures(features, installationMode))
            {
                // Throws KeyNotFoundException if config lacks any entry returned for these
                // features; a repeated SessionKey would make Add throw.
                variablesForMsi.Add(entry.SessionKey, config[entry]);
            }

            return variablesForMsi;
        }

        public static void UpdateElasticsearchAndApplyConfigToProduct(
            Dictionary<ConfigEntry, string> config,
            List<string> features, 
            List<string> featuresCurrentlyPresent, 
            string configFilePath, 
            InstallationModes installationMode, 
            IntegrationMode integrationMode,
            string installerUser,
            string elasticsearchInstallDirectory)
        {
            // All work on the Elasticsearch service is skipped unless its feature is in the list,
            // but the product config is still applied at the end.
            if (features.Contains(ElasticsearchConfig.Feature))
            {
                // These indexers throw KeyNotFoundException if the entries are missing, so config
                // must hold all three whenever the feature is selected.
                string username = config[ElasticsearchConfig.entry_Elasticsearch_User_Name];
                string password = config[ElasticsearchConfig.entry_Elasticsearch_Password];
                string externalAccessRaw = config[ElasticsearchConfig.entry_Elasticsearch_External_Access];

                // An empty or whitespace user name skips the address update and the whole service
                // reconfiguration. External access counts as on only when its raw value is exactly
                // "1".
                if (!String.IsNullOrWhiteSpace(username))
                {
                    // update address in config
                    config[ElasticsearchConfig.entry_Elasticsearch_Address] = ElasticsearchHelper.GetElasticsearchAddress(externalAccessRaw == "1");

                    // update elasticsearch settings
                    ElasticsearchHelper.PrepareSettings(username, password, externalAccessRaw, elasticsearchInstallDirectory);
                    // restart elasticsearch
                    try
                    {
                        // A false result from StopService or StartService is only logged at Info
                        // level. The sequence carries on, so the wait, the start and the settings
                        // step below still run.
                        if (!Utils.StopService("elasticsearch-service-x64"))
                        {
                            Logger.Info("Stopping Elasticsearch service failed. See Elasticsearch logs for more details.");
                        }
                        WELVALIA.Installer.Shared.Utilities.WaitingForLockedFiles.WaitFor(Path.Combine(elasticsearchInstallDirectory, "lib"));
                        if (!Utils.StartService("elasticsearch-service-x64"))
                        {
                            Logger.Info("Starting Elasticsearch service failed. See Elasticsearch logs for more details.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the stop, the wait or the start is caught and logged,
                        // so the settings are still applied and the product config still written.
                        Logger.Info("Restarting Elasticsearch service failed, error: " + ex.Message + ". See Elasticsearch logs for more details.");
                    }
                    // ApplySettings runs after the restart attempt whatever its outcome. A false
                    // result is logged as an error but nothing is thrown.
                    if (!ElasticsearchHelper.ApplySettings(elasticsearchInstallDirectory))
                    {
                        Logger.Error("Applying Search Guard settings failed.");
                    }
                }
            }
            
            // Runs on every call, using the address entry as replaced above when that branch ran.
            ElasticsearchConfig.ApplySettingsToProduct(config, features, featuresCurrentlyPresent, configFilePath, installationMode, integrationMode, installerUser);
        }
    }
}
