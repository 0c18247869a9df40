/*
 * Sits between the installer GUI and ProductConfig. It builds configuration dictionaries keyed by
 * ConfigEntry, merges them with values the GUI already holds, validates them, and turns them into
 * session variables for the MSI. Every method here hands the real work to ProductConfig. All of
 * them except ApplyConfigToProduct write a trace line first. Most paths pass a dictionary through
 * ProductConfig.FixConfig before returning or using it.
 */
using WELVALIA.Installer.Shared;
using WELVALIA.Services.Interfaces;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Installer.Bootstrapper
{
    //this class wraps ProductConfig functions and adds logging
    public static class ProductConfigBootstrapper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only the product config for the requested features decides which keys appear. For the
        /// same key, a GUI value wins over the product value, and GUI keys that the product result
        /// lacks are dropped. Example: the product gives A=1, B=2 and the GUI holds B=5, C=9, so
        /// the result is A=1, B=5 before FixConfig.
        /// </summary>
        public static Dictionary<ConfigEntry, string> PrepareConfigForGui(
            List<string> features, List<string> featuresCurrentlyPresent, string installFolder,
            InstallationModes installationMode, Dictionary<ConfigEntry, string> currentlyInGui,
            IntegrationMode mode
        )
        {
            Logger.Trace("Bootstrapper: preparing config for GUI");
            var configFromProduct = ProductConfig.GetConfigFromProductForFeatures(features, featuresCurrentlyPresent, installFolder, installationMode, mode);
            var toGui = new Dictionary<ConfigEntry, string>();
            foreach (var kv in configFromProduct)
            {
                string curr;
                if (currentlyInGui.TryGetValue(kv.Key, out curr))
                {
                    Logger.Trace("Value already seen in GUI, using value from GUI: {0}", kv.Key.EntryName);
                    toGui[kv.Key] = curr;
                }
                else
                {
                    Logger.Trace("Value not seen in GUI, using value from product: {0}", kv.Key.EntryName);
                    toGui[kv.Key] = kv.Value;
                }
            }
            // FixConfig runs after the merge, so it sees values the user entered rather than only
            // the product's values.
            ProductConfig.FixConfig(toGui);
            return toGui;
        }
        /// <summary>
        /// The whole dictionary is validated first, then filtered to entries whose feature is in
        /// features. An empty features list yields an empty result.
        /// </summary>
        public static Dictionary<ConfigEntry, string> ValidateConfigForGui(Dictionary<ConfigEntry, string> config, List<string> features)
        {
            Logger.Trace("Bootstrapper: validating config in session for GUI");
            var validated = ProductConfig.ValidateConfig(config);
            var toGui = new Dictionary<ConfigEntry, string>();
            foreach (var cv in validated)
            {
                if (features.Contains(cv.Key.Feature))
                {
                    toGui.Add(cv.Key, cv.Value);
                }
            }
            return toGui;
        }

        public static Dictionary<ConfigEntry, string> PrepareCurrentProductConfig(
            List<string> featuresCurrentlyPresent, string installFolder, InstallationModes installationMode, IntegrationMode mode
        )
        {
            Logger.Trace("Bootstrapper: preparing current config from product");
            // The installed features are passed as the requested features, and null goes in the
            // present-features slot.
            var configFromProduct = ProductConfig.GetConfigFromProductForFeatures(featuresCurrentlyPresent, null, installFolder, installationMode, mode);
            ProductConfig.FixConfig(configFromProduct);
            return configFromProduct;
        }

        public static void ConfigurePrereqs(Dictionary<ConfigEntry, string> config, List<string> featuresCurrentlyPresent,
                                            string installFolder, InstallationModes installationMode, IntegrationMode mode)
        {
            Logger.Trace("Bootstrapper: configuring prereqs");
            // FixConfig works on the caller's dictionary, so any change it makes is also visible
            // to the caller after this method returns.
            ProductConfig.FixConfig(config);
            // The feature list comes from the config's own keys, with each feature taken once, so
            // the product config covers exactly the features being configured.
            var configFromProduct = ProductConfig.GetConfigFromProductForFeatures(
                config.Select(kv => kv.Key.Feature).Distinct().ToList(), featuresCurrentlyPresent, installFolder, installationMode, mode
            );
            ProductConfig.FixConfig(configFromProduct);
            // Both dictionaries have been through FixConfig before ProductConfig.ConfigurePrereqs
            // receives them.
            ProductConfig.ConfigurePrereqs(config, configFromProduct);
        }

        public static Dictionary<string, string> PrepareVariablesForMsi(
            Dictionary<ConfigEntry, string> config, List<string> features,
            List<string> featuresCurrentlyPresent, InstallationModes installationMode, IntegrationMode mode
        )
        {
            Logger.Trace("Bootstrapper: preparing variables for MSI");
            ProductConfig.FixConfig(config);
            var variables = new Dictionary<string, string>();
            // config must hold every entry returned for these features, or the indexer throws
            // KeyNotFoundException. Each entry's SessionKey becomes the variable name, and Add
            // throws if two entries share one.
            foreach (var entry in ProductConfig.entriesForFeatures(features, featuresCurrentlyPresent, installationMode, mode))
            {
                variables.Add(entry.SessionKey, config[entry]);
            }
            return variables;
        }
        /// <summary>
        /// Forwards without logging; integrationMode and mode are passed on as two separate
        /// arguments.
        /// </summary>
        public static void ApplyConfigToProduct(Dictionary<ConfigEntry, string> config, List<string> features, List<string> featuresCurrentlyPresent, string installFolder,
            InstallationModes installationMode, IntegrationMode integrationMode, string installerUser, IntegrationMode mode)
        {
            ProductConfig.ApplyConfigToProduct(config, features, featuresCurrentlyPresent, installFolder, installationMode, integrationMode, installerUser, mode);
        }
    }
}
