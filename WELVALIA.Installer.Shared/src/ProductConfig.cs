/*
 * Defines the installer's editable product settings as a static list of ConfigEntry objects. Each
 * entry ties a feature to an app config key, a default value, a validator and a callback that
 * passes the value to a prerequisite check. entriesForFeatures picks the entries for the chosen
 * features and sets each one's Visible flag, which ValidateConfig later reads.
 * GetConfigFromProductForFeatures reads the current values from the installed .exe.config files
 * and falls back to defaults. ValidateConfig and FixConfig check or replace bad values, and
 * ConfigurePrereqs hands values to the prerequisites. ApplyConfigToProduct writes changed values
 * back, encrypts the secured ones, sets file permissions and restarts features that are already
 * installed.
 */
using WELVALIA.Constants;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WELVALIA.Installer.Shared
{
    public static class ProductConfig
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps a feature name to its config file name, relative to the install folder.
        /// Credential_Provider and Win_Credential_Provider share one file, and no entry belongs to
        /// either of them, so for those features the file is only created and given permissions.
        /// </summary>
        public static Dictionary<string, string> featureToConfig = new Dictionary<string, string>();
        /// <summary>
        /// Extra config files per feature that ApplyConfigToProduct only creates when missing and
        /// grants permissions on; no entry's value is ever read from or written to them.
        /// </summary>
        public static Dictionary<string, string> featureToAdditionalConfig = new Dictionary<string, string>();

        /// <summary>
        /// Runs after a feature's config file is saved, and only if the feature was already
        /// installed. Only Radius_Server and Core_Service have an action.
        /// </summary>
        public static Dictionary<string, Action> featureToManualActions = new Dictionary<string, Action>();

        /// <summary>
        /// Filled once by the static constructor. Its order is the order in which
        /// entriesForFeatures yields entries and ApplyConfigToProduct writes them.
        /// </summary>
        public static List<ConfigEntry> entries = new List<ConfigEntry>();

        public static ConfigEntry entry_Core_Port_Api;
        public static ConfigEntry entry_Core_Port_Domain;
        public static ConfigEntry entry_DbType;
        public static ConfigEntry entry_DbConnectionString;
        public static ConfigEntry entry_Radius_Port;
        public static ConfigEntry entry_Proxy_Enabled;
        public static ConfigEntry entry_Proxy_Port;
        public static ConfigEntry entry_Proxy_Server;
        public static ConfigEntry entry_Proxy_User;
        public static ConfigEntry entry_Proxy_Password;

        /// <summary>
        /// Passed unchanged to every ConfigEntry constructor below.
        /// </summary>
        private static readonly string keyBase = "ALRILIX_CONFIG";

        /// <summary>
        /// Returned by ValidatePort as the user-facing error.
        /// </summary>
        private static readonly string portErrorStr = "Please enter a number in the range 0 to 65535";

        /// <summary>
        /// Runs once, before any member of the class is first used, so the maps and entries are
        /// always filled by the time any method reads them.
        /// </summary>
        static ProductConfig()
        {
            featureToConfig.Add("Core_Service", "WELVALIA.Core.WindowsService.exe.config");
            featureToConfig.Add("Radius_Server", "WELVALIA.Radius.WindowsService.exe.config");
            featureToConfig.Add("Credential_Provider", "WELVALIA.CredentialProvider.NamedPipeProxyService.exe.config");
            featureToConfig.Add("Win_Credential_Provider", "WELVALIA.CredentialProvider.NamedPipeProxyService.exe.config");

            featureToAdditionalConfig.Add("Core_Service", "WELVALIA.Core.NtlmProxyService.exe.config");

            featureToManualActions.Add("Radius_Server", () => ServiceUtils.RestartService("ALRILIXRadius"));
            featureToManualActions.Add("Core_Service", () => ServiceUtils.RestartService("ALRILIXCore"));

            // With VisibleOnModifyOnlyWhenAdding set, this entry is hidden in Modify mode when
            // Core_Service is already installed, so it is shown only when the feature is being
            // added.
            entry_Core_Port_Api = new ConfigEntry(keyBase)
            {
                EntryName = "CORE_PORT_API",
                Feature = "Core_Service",
                AppConfigKey = "AlrilixAuthApiServicePort",
                DefaultValue = WELVALIAConstants.AlrilixDefaultAuthApiServicePort.ToString(CultureInfo.InvariantCulture),
                Secured = AlrilixConfigKeys.IsSecured("AlrilixAuthApiServicePort"),
                Validate = ValidatePort,
                ValidateWhenVisible = true,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = true,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    // ushort.Parse throws on text that is not a number or lies outside 0 to 65535.
                    // ValidatePort accepts exactly what ushort.TryParse accepts, so a value that
                    // passed validation parses here. The currently configured value comes from the
                    // product or from the default.
                    ushort port = ushort.Parse(val);
                    PrerequisiteFactory.Get<CorePortNotInUsePrereq_Api>().SetPort(port);

                    ushort currentlyConfiguredPort = ushort.Parse(currentlyConfiguredVal);
                    PrerequisiteFactory.Get<CorePortNotInUsePrereq_Api>().SetCurrentlyConfiguredPort(currentlyConfiguredPort);

                    // Each callback calls Reset on the prerequisite only after all its setters
                    // have run.
                    PrerequisiteFactory.Get<CorePortNotInUsePrereq_Api>().Reset();
                }
            };

            entry_Core_Port_Domain = new ConfigEntry(keyBase)
            {
                EntryName = "CORE_PORT_DOMAIN",
                Feature = "Core_Service",
                AppConfigKey = "AlrilixServicePort",
                DefaultValue = WELVALIAConstants.AlrilixDefaultServicePort.ToString(CultureInfo.InvariantCulture),
                Secured = AlrilixConfigKeys.IsSecured("AlrilixServicePort"),
                Validate = ValidatePort,
                ValidateWhenVisible = true,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = true,
                IntegrationModeOnly = IntegrationMode.ActiveDirectory,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    ushort port = ushort.Parse(val);
                    PrerequisiteFactory.Get<CorePortNotInUsePrereq_Domain>().SetPort(port);
                    // Hands over the API-port prerequisite object itself rather than a port
                    // number, which links the two port checks.
                    PrerequisiteFactory.Get<CorePortNotInUsePrereq_Domain>().SetConflictingPort(PrerequisiteFactory.Get<CorePortNotInUsePrereq_Api>());

                    ushort currentlyConfiguredPort = ushort.Parse(currentlyConfiguredVal);
                    PrerequisiteFactory.Get<CorePortNotInUsePrereq_Domain>().SetCurrentlyConfiguredPort(currentlyConfiguredPort);

                    PrerequisiteFactory.Get<CorePortNotInUsePrereq_Domain>().Reset();
                }
            };

            // Visible only in Database integration mode. Its validator accepts any value.
            entry_DbType = new ConfigEntry(keyBase)
            {
                EntryName = "DB_TYPE",
                Feature = "Core_Service",
                AppConfigKey = "DbType",
                DefaultValue = "sqlite",
                Secured = AlrilixConfigKeys.IsSecured("DbType"),
                Validate = _ => null,
                ValidateWhenVisible = true,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = true,
                IntegrationModeOnly = IntegrationMode.Database,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    // The same value is pushed into two prerequisites, and each one is reset after
                    // its own setter.
                    PrerequisiteFactory.Get<DatabaseConnectionPrereq>().SetDbType(val);
                    PrerequisiteFactory.Get<DatabaseConnectionPrereq>().Reset();
                    PrerequisiteFactory.Get<OtherCoresDataCompatibilityPrereq_Standalone>().SetDbType(val);
                    PrerequisiteFactory.Get<OtherCoresDataCompatibilityPrereq_Standalone>().Reset();
                }
            };

            // The empty default means a missing key in the product yields an empty connection
            // string.
            entry_DbConnectionString = new ConfigEntry(keyBase)
            {
                EntryName = "DB_CONNECTION_STRING",
                Feature = "Core_Service",
                AppConfigKey = "DbConnectionString",
                DefaultValue = "",
                Secured = AlrilixConfigKeys.IsSecured("DbConnectionString"),
                Validate = _ => null,
                ValidateWhenVisible = true,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = true,
                IntegrationModeOnly = IntegrationMode.Database,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    PrerequisiteFactory.Get<DatabaseConnectionPrereq>().SetDbConnectionString(val);
                    PrerequisiteFactory.Get<DatabaseConnectionPrereq>().Reset();
                    PrerequisiteFactory.Get<OtherCoresDataCompatibilityPrereq_Standalone>().SetDbConnectionString(val);
                    PrerequisiteFactory.Get<OtherCoresDataCompatibilityPrereq_Standalone>().Reset();

                }
            };
            
            // VisibleOnModifyOnlyWhenAdding is false, so the Radius port stays visible in Modify
            // mode even when Radius_Server is already installed.
            entry_Radius_Port = new ConfigEntry(keyBase)
            {
                EntryName = "RADIUS_PORT",
                Feature = "Radius_Server",
                AppConfigKey = "RadiusListenPort",
                DefaultValue = WELVALIAConstants.AlrilixDefaultRadiusPort.ToString(CultureInfo.InvariantCulture),
                Secured = AlrilixConfigKeys.IsSecured("RadiusListenPort"),
                Validate = ValidatePort,
                ValidateWhenVisible = true,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = false,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    ushort port = ushort.Parse(val);
                    PrerequisiteFactory.Get<RadiusPortNotInUsePrereq>().SetPort(port);

                    ushort currentlyConfiguredPort = ushort.Parse(currentlyConfiguredVal);
                    PrerequisiteFactory.Get<RadiusPortNotInUsePrereq>().SetCurrentlyConfiguredPort(currentlyConfiguredPort);

                    PrerequisiteFactory.Get<RadiusPortNotInUsePrereq>().Reset();
                }
            };

            // ValidateWhenVisible is false, so ValidateConfig checks this entry only when its
            // value is non-empty. Its validator accepts any value anyway.
            entry_Proxy_Enabled = new ConfigEntry(keyBase)
            {
                EntryName = "PROXY_ENABLED",
                Feature = "Core_Service",
                AppConfigKey = "ProvisioningProxyEnabled",
                DefaultValue = "",
                Secured = AlrilixConfigKeys.IsSecured("ProvisioningProxyEnabled"),
                Validate = val => null,
                ValidateWhenVisible = false,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = false,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    bool enable = false;
                    // The comparison ignores case, so "TRUE" enables the proxy. Any other text,
                    // including empty, "1" or "yes", leaves it disabled.
                    if (string.Compare(val, "true", true) == 0)
                    {
                        enable = true;
                    }
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().SetProxyEnabled(enable);
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().Reset();
                }
            };

            entry_Proxy_Server = new ConfigEntry(keyBase)
            {
                EntryName = "PROXY_SERVER",
                Feature = "Core_Service",
                AppConfigKey = "ProvisioningProxyServer",
                DefaultValue = "",
                Secured = AlrilixConfigKeys.IsSecured("ProvisioningProxyServer"),
                Validate = val => {
                    // An empty value is allowed. A non-empty value is rejected when
                    // InputValidations.HasStartEndWhitespace reports true, for example "
                    // proxyhost".
                    if (val != "" && InputValidations.HasStartEndWhitespace(val))
                    {
                        return "Cannot start/end with a space";
                    }
                    return null;
                },
                ValidateWhenVisible = false,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = false,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().SetProxyServer(val);
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().Reset();
                }
            };

            // An empty proxy port passes validation, because ValidateConfig skips empty values for
            // entries that are not validated by visibility.
            entry_Proxy_Port = new ConfigEntry(keyBase)
            {
                EntryName = "PROXY_PORT",
                Feature = "Core_Service",
                AppConfigKey = "ProvisioningProxyPort",
                DefaultValue = "",
                Secured = AlrilixConfigKeys.IsSecured("ProvisioningProxyPort"),
                Validate = ValidatePort,
                ValidateWhenVisible = false,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = false,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    // An empty or all-whitespace value becomes port 0; otherwise the text is
                    // parsed, so "8080" gives 8080.
                    ushort port = 0;
                    if (!val.Trim().Equals(""))
                    {
                        port = ushort.Parse(val);
                    }
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().SetProxyPort(port);
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().Reset();
                }
            };

            entry_Proxy_User = new ConfigEntry(keyBase)
            {
                EntryName = "PROXY_USER",
                Feature = "Core_Service",
                AppConfigKey = "ProvisioningProxyUser",
                DefaultValue = "",
                Secured = AlrilixConfigKeys.IsSecured("ProvisioningProxyUser"),
                Validate = val => {
                    if (val != "" && InputValidations.HasStartEndWhitespace(val))
                    {
                        return "Cannot start/end with a space";
                    }
                    return null;
                },
                ValidateWhenVisible = false,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = false,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().SetProxyUser(val);
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().Reset();
                }
            };

            // When Secured is true, logging masks the value and ApplyConfigToProduct writes it
            // encrypted.
            entry_Proxy_Password = new ConfigEntry(keyBase)
            {
                EntryName = "PROXY_PASSWORD",
                Feature = "Core_Service",
                AppConfigKey = "ProvisioningProxyPassword",
                DefaultValue = "",
                Secured = AlrilixConfigKeys.IsSecured("ProvisioningProxyPassword"),
                Validate = val => {
                    if (val != "" && InputValidations.HasStartEndWhitespace(val))
                    {
                        return "Cannot start/end with a space";
                    }
                    return null;
                },
                ValidateWhenVisible = false,
                InstallationModesVisibility = InstallationModes.Install | InstallationModes.Modify,
                VisibleOnModifyOnlyWhenAdding = false,
                SetToPrereq = (val, currentlyConfiguredVal) =>
                {
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().SetProxyPassword(val);
                    PrerequisiteFactory.Get<SystemConnectivityPrereq>().Reset();
                }
            };


            // Registration order, which sets the order in which the other methods see the entries.
            entries.Add(entry_Core_Port_Api);
            entries.Add(entry_Core_Port_Domain);
            entries.Add(entry_DbType);
            entries.Add(entry_DbConnectionString);
            entries.Add(entry_Radius_Port);
            entries.Add(entry_Proxy_Enabled);
            entries.Add(entry_Proxy_Server);
            entries.Add(entry_Proxy_Port);
            entries.Add(entry_Proxy_User);
            entries.Add(entry_Proxy_Password);
        }

        /// <summary>
        /// Returns current product config for features
        /// </summary>
        public static Dictionary<ConfigEntry, string> GetConfigFromProductForFeatures(
            List<string> features,
            List<string> featuresCurrentlyPresent,
            string installFolder,
            InstallationModes installationMode,
            IntegrationMode mode)
        {
            // The result holds exactly one value per entry returned by entriesForFeatures: the
            // value read from the product if there is one, otherwise the entry's default. As a
            // side effect, the call recomputes Visible on those entries.
            var result = new Dictionary<ConfigEntry, string>();
            // Reads every existing config file, whatever features were chosen; the loop below
            // keeps only the entries for the chosen features.
            var productConfig = GetConfigFromProduct(installFolder);

            Logger.Trace("Loading config for features");
            foreach (var entry in entriesForFeatures(features, featuresCurrentlyPresent, installationMode, mode))
            {
                Logger.Trace("Product config entry: {0}", entry.EntryName);

                string configEntry = null;
                if (!productConfig.TryGetValue(entry, out configEntry))
                {
                    Logger.Trace("Using default value: {0} = {1}", entry.EntryName, entry.Secured ? "***" : entry.DefaultValue);
                    configEntry = entry.DefaultValue;
                }
                result.Add(entry, configEntry);
            }

            return result;
        }

        /// <summary>
        /// Returns current configuration in the product
        /// </summary>
        private static Dictionary<ConfigEntry, string> GetConfigFromProduct(string installFolder)
        {
            // Builds a map from entry to its current value, using only config files that exist. A
            // key that is missing from its file, or that fails to read, is left out so that
            // callers fall back to the default.
            var result = new Dictionary<ConfigEntry, string>();

            Logger.Trace("Loading config from product");

            // Every entry is checked against every file's feature, so each entry is read only from
            // the file of its own feature.
            foreach (var configFor in featureToConfig)
            {
                var exeFilePath = Path.Combine(installFolder, configFor.Value);

                if (File.Exists(exeFilePath))
                {
                    Logger.Trace("Getting config from config file: {0}", exeFilePath);

                    var appConfig = new AppConfig(exeFilePath, backup: true);

                    foreach (var entry in entries)
                    {
                        if (entry.Feature != configFor.Key)
                        {
                            continue;
                        }

                        Logger.Trace("Product config entry: {0}", entry.EntryName);

                        string confValue = null;
                        try
                        {
                            if (File.Exists(exeFilePath))
                            {
                                confValue = appConfig.GetOrNull(entry.AppConfigKey);
                            }
                        }
                        catch (Exception ex)
                        {
                            // After a failed read the value stays null and the entry is left out
                            // of the result.
                            Logger.Error(ex, "Unable to load app config value");
                        }

                        // Secured values are stored encrypted. If decryption fails, the default is
                        // stored as the current value instead of being dropped, so
                        // ApplyConfigToProduct then compares the new value against that default.
                        if ((confValue != null) && (entry.Secured))
                        {
                            try
                            {
                                confValue = CryptoHelper.DecryptStringFromStringWithIV_Aes(confValue);
                            }
                            catch (Exception)
                            {
                                Logger.Trace("Error decrypting value in app config: {0}, getting default value", entry.EntryName);

                                confValue = entry.DefaultValue;
                            }
                        }

                        if (confValue != null)
                        {
                            Logger.Trace("Loaded current app config value: {0} = {1}", entry.EntryName, entry.Secured ? "***" : confValue);
                            result.Add(entry, confValue);
                        }
                    }
                }
            }

            return result;
        }

        public static void ApplyConfigToProduct(
            Dictionary<ConfigEntry, string> config,
            List<string> features,
            List<string> featuresCurrentlyPresent,
            string installFolder,
            InstallationModes installationMode,
            IntegrationMode integrationMode,
            string installerUser,
            IntegrationMode mode)
        {
            // The current product values for the same features, used below to skip entries whose
            // value has not changed. This call also recomputes Visible.
            var currentConfig = GetConfigFromProductForFeatures(features, featuresCurrentlyPresent, installFolder, installationMode, mode);

            Logger.Trace("Setting config to product");

            foreach (var configFor in featureToConfig)
            {
                // Files of features that were not chosen are not touched.
                if (features.Contains(configFor.Key))
                {
                    var exeFilePath = Path.Combine(installFolder, configFor.Value);

                    Logger.Trace("Modifying config file: {0}", exeFilePath);

                    var appConfig = new AppConfig(exeFilePath, backup: true);

                    // create the file if not exist
                    if (appConfig.CreateIfNotExists())
                    {
                        Logger.Trace("Config file: {0} was created, setting permisions.", exeFilePath);
                        var filePermission = ConfigHelper.GetConfigFilePermissions(
                                integrationMode,
                                installerUser,
                                configFor.Key == "Core_Service" ? true : false);
                        filePermission.Update(exeFilePath);
                    }

                    foreach (var entry in entriesForFeatures(features, featuresCurrentlyPresent, installationMode, mode))
                    {
                        if (entry.Feature != configFor.Key)
                        {
                            continue;
                        }

                        // Throws KeyNotFoundException if config lacks an entry. The entries are
                        // filtered only by feature, not by Visible, so config must also hold
                        // values for hidden entries, such as the domain port in Database mode.
                        var cfgEntry = config[entry];
                        Logger.Trace("Product config entry: {0}", entry.EntryName);

                        // An unchanged non-secured entry is skipped. An unchanged secured entry is
                        // skipped only when it equals its default. For example, an unchanged proxy
                        // password "abc" on a secured entry is written again, encrypted, while an
                        // unchanged empty one with an empty default is skipped.
                        if ((cfgEntry == currentConfig[entry]) && (!entry.Secured || (entry.DefaultValue == cfgEntry)))
                        {
                            Logger.Trace("Config entry not changed: {0}", entry.EntryName);
                            continue; // not changed
                        }
                        else if ((cfgEntry == currentConfig[entry]) && (entry.Secured))
                        {
                            Logger.Trace("Config entry not changed: {0}, but has to be secured.", entry.EntryName);
                        }

                        var entryKey = entry.AppConfigKey;
                        Logger.Trace("Configuring product based on product config entry: {0} = {1} (exe path: {2}, app config key: {3})",
                            entry.EntryName, entry.Secured ? "***" : cfgEntry, exeFilePath, entryKey);
                        // Only non-empty secured values are encrypted; an empty value is written
                        // as empty text.
                        appConfig.Set(entryKey, entry.Secured && cfgEntry.Length > 0 ? CryptoHelper.EncryptStringToStringWithIV_Aes(cfgEntry) : cfgEntry);
                    }

                    // The file is saved only if a Set call changed it. A feature being newly added
                    // is not restarted here, and a failing action is logged as a warning without
                    // stopping the rest of the method.
                    if (appConfig.WasChanged())
                    {
                        appConfig.Save();

                        // restart exe if already installed
                        if (featuresCurrentlyPresent.Contains(configFor.Key))
                        {
                            Logger.Trace("Running manual actions for feature {0}", configFor.Key);

                            try
                            {
                                Action action;
                                if (featureToManualActions.TryGetValue(configFor.Key, out action))
                                {
                                    action();
                                }
                                Logger.Trace("Manual actions for feature ran successfully: {0}", configFor.Key);
                            }
                            catch (Exception ex)
                            {
                                Logger.Warn(ex, "Error while running manual actions for feature: {0}.", configFor.Key);
                            }
                        }
                    }

                    // Permissions are reapplied to every chosen feature's file on every call, with
                    // the Core_Service flag set only for that feature.
                    var isCoreService = configFor.Key == "Core_Service";
                    var filePermission1 = ConfigHelper.GetConfigFilePermissions(
                                integrationMode,
                                installerUser,
                                isCoreService
                                );
                    filePermission1.Update(exeFilePath);
                }

            }
            // Additional files are only created when missing and given permissions; no values are
            // written to them.
            foreach (var configFor in featureToAdditionalConfig)
            {
                if (features.Contains(configFor.Key))
                {
                    var exeFilePath = Path.Combine(installFolder, configFor.Value);

                    // atleast create the file if not exist
                    Logger.Trace("Ensuring default config file created: {0}", exeFilePath);

                    var appConfig = new AppConfig(exeFilePath, backup: true);

                    // create the file if not exist
                    if (appConfig.CreateIfNotExists())
                    {
                        Logger.Trace("Config file: {0} was created, setting permisions.", exeFilePath);
                        var filePermission = ConfigHelper.GetConfigFilePermissions(
                                integrationMode,
                                installerUser,
                                configFor.Key == "Core_Service" ? true : false);
                        filePermission.Update(exeFilePath);
                    }

                    if (appConfig.WasChanged())
                    {
                        appConfig.Save();
                    }

                    // This final permission update always passes false as the third argument,
                    // whatever the feature.
                    var filePermission1 = ConfigHelper.GetConfigFilePermissions(
                                integrationMode,
                                installerUser,
                                false);
                    filePermission1.Update(exeFilePath);
                }

            }

        }

        /// <summary>
        /// Returns a map from entry to error message; an empty map means every checked value
        /// passed. An entry with ValidateWhenVisible is checked only when Visible, as set by the
        /// last entriesForFeatures call, and then even if its value is empty. Any other entry is
        /// checked only when its value is non-empty. For example, a proxy port of "70000" yields
        /// portErrorStr, while "" is skipped.
        /// </summary>
        public static Dictionary<ConfigEntry, string> ValidateConfig(Dictionary<ConfigEntry, string> config)
        {
            Logger.Trace("Validating product config");

            var result = new Dictionary<ConfigEntry, string>();

            foreach (var item in config)
            {
                Logger.Trace("Product config entry: {0}", item.Key.EntryName);

                if ((item.Key.ValidateWhenVisible && item.Key.Visible) 
                    || (!item.Key.ValidateWhenVisible && !String.IsNullOrEmpty(item.Value)))
                { 
                    var error = item.Key.Validate(item.Value);
                    if (error != null)
                    {
                        Logger.Trace("Invalid value for {0}: {1}", item.Key.EntryName, item.Key.Secured ? "***" : item.Value);
                        result.Add(item.Key, error);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces each non-empty value that fails its validator with the entry's default,
        /// whatever its Visible flag; for example, a proxy port of "abc" becomes "". Empty values
        /// are never changed.
        /// </summary>
        public static void FixConfig(Dictionary<ConfigEntry, string> config)
        {
            Logger.Trace("Fixing product config");

            var fixedEntries = new Dictionary<ConfigEntry, string>();

            foreach (var item in config)
            {
                Logger.Trace("Product config entry: {0}", item.Key.EntryName);

                if (!String.IsNullOrEmpty(item.Value) && item.Key.Validate(item.Value) != null)
                {
                    Logger.Trace("Correcting value for {0}: {1} => {2}", item.Key.EntryName,
                        item.Key.Secured ? "***" : item.Value, item.Key.Secured ? "***" : item.Key.DefaultValue);
                    fixedEntries.Add(item.Key, item.Key.DefaultValue);
                }
            }

            // Fixes are applied after the first loop, because assigning to a dictionary while
            // enumerating it makes the enumeration throw InvalidOperationException.
            foreach (var item in fixedEntries)
            {
                config[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// Passes each value and its currently configured counterpart to the entry's SetToPrereq.
        /// currentlyConfiguredConfig must hold every key in config, or a KeyNotFoundException is
        /// thrown. The port entries parse both values, so both must be valid port numbers.
        /// </summary>
        public static void ConfigurePrereqs(Dictionary<ConfigEntry, string> config, Dictionary<ConfigEntry, string> currentlyConfiguredConfig)
        {
            Logger.Trace("Configuring prereqs based on product config");

            foreach (var configEntry in config)
            {
                Logger.Trace("Product config entry: {0}", configEntry.Key.EntryName);
                Logger.Trace("Configuring prereqs based on product config entry: {0} = {1}", configEntry.Key.EntryName, 
                    configEntry.Key.Secured ? "***" : configEntry.Value);

                var currentlyConfiguredVal = currentlyConfiguredConfig[configEntry.Key];
                Logger.Trace("Currently configured in product: {0} = {1}", configEntry.Key.EntryName, 
                    configEntry.Key.Secured ? "***" : currentlyConfiguredVal);

                configEntry.Key.SetToPrereq(configEntry.Value, currentlyConfiguredVal);
            }
        }

        /// <summary>
        /// Returns a deferred query over the shared entries; features must be non-null when it is
        /// enumerated. The loop below runs it once to set Visible on each entry, and the caller
        /// then runs it again. Because Visible lives on shared static objects, the most recent call
        /// decides its value.
        /// </summary>
        public static IEnumerable<ConfigEntry> entriesForFeatures(
            List<string> features, 
            List<string> featuresCurrentlyPresent,
            InstallationModes installationMode,
            IntegrationMode mode)
        {
            Logger.Trace("Getting entries for features: features: [{0}], featuresCurrentlyPresent:[{1}], installationMode: {2}, mode: {3}",
                                        (features != null) ? string.Join(", ", features) : "<null>",
                                       (featuresCurrentlyPresent != null) ? string.Join(", ", featuresCurrentlyPresent) : "<null>",
                                       installationMode,
                                       mode);

            var filteredEntries = entries.Where(entry => features.Contains(entry.Feature));
            foreach (var entry in filteredEntries)
            {
                // Visible needs three things: the installation mode is allowed, the integration
                // mode matches if the entry is restricted, and, in Modify mode with an add-only
                // entry, the feature is not yet installed. For example, in Modify mode with
                // Core_Service installed, the API port entry is hidden; in Install mode it is
                // shown. A null featuresCurrentlyPresent skips the third condition.
                entry.Visible = (entry.InstallationModesVisibility == InstallationModes.All || ((entry.InstallationModesVisibility & installationMode) != 0))
                    && (!entry.IntegrationModeOnly.HasValue || entry.IntegrationModeOnly.Value == mode)
                    && (((featuresCurrentlyPresent != null) && (installationMode == InstallationModes.Modify) && (entry.VisibleOnModifyOnlyWhenAdding))
                        ? !featuresCurrentlyPresent.Contains(entry.Feature)
                        : true);
            }

            return filteredEntries;
        }

        /// <summary>
        /// Returns null for a valid port and portErrorStr otherwise. ushort.TryParse uses the
        /// current culture and allows surrounding whitespace, so " 80 " passes, while "-1" and
        /// "65536" fail.
        /// </summary>
        private static string ValidatePort(string val)
        {
            ushort port;
            if (!ushort.TryParse(val, out port))
            {
                return portErrorStr;
            }
            return null;
        }

        /// <summary>
        /// True only for text that Boolean.TryParse accepts, which is "true" or "false" in any
        /// case, with surrounding whitespace allowed.
        /// </summary>
        private static bool ValidateBool(string val)
        {
            bool b;
            return Boolean.TryParse(val, out b);
        }
    }
}
