/*
 * Builds Config objects for the different kinds of caller. The integration mode decides where the
 * server addresses and access value come from: in ActiveDirectory mode DNS is used and both stay
 * null; otherwise they are read from the computer config file. Component configs also let
 * BindingConfig overrides take precedence. The setup and core factories either hard-code their
 * values or ignore those overrides. Both private readers throw when the file yields nothing
 * usable, so any non-AD factory can fail at creation time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces;
using NLog;
using NLog.Fluent;
using WELVALIA.Utilities;
using System.Net.NetworkInformation;

namespace WELVALIA.Services.Connector.ConnectionConfig
{
    public static class ConfigCreator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The next two methods differ only in the preferred service they pass on; the caller's
        /// compatibility values are stored unchanged.
        /// </summary>
        public static Config CreateForAuthComponents(string compatibilityComponent, int compatibility)
        {
            return CreateForComponents(Config.Service.AUTHENTICATION, compatibilityComponent, compatibility);
        }

        public static Config CreateForManagementComponents(string compatibilityComponent, int compatibility)
        {
            return CreateForComponents(Config.Service.MANAGEMENT, compatibilityComponent, compatibility);
        }

        /// <summary>
        /// The precedence of the address steps is: SrvOverride, then ActiveDirectory mode, then the
        /// config file.
        /// </summary>
        private static Config CreateForComponents(Config.Service preferredService, string compatibilityComponent, int compatibility)
        {
            Logger.Trace("Creating connection config for components");
            var connectionConfig = new Config();

            //IntegrationMode
            connectionConfig.IntegrationMode = WELVALIA.Utilities.IntegrationModeReader.IntegrationMode(BindingConfig.IntegrationModeOverride);

            //AuthenticationServerAddress
            var address = BindingConfig.SrvOverride;
            // A non-null override wins even in ActiveDirectory mode. In that case the result has a
            // fixed single-address list but a null access value, because the access step below
            // checks only the mode.
            if (address != null)
            {
                connectionConfig.UseDnsForAddress = false;
                connectionConfig.AuthenticationServerAddresses = new List<string> { address };
            }
            else
            {
                // With no override, ActiveDirectory mode uses DNS lookup, so no address list is
                // needed and the file is not read.
                if (connectionConfig.IntegrationMode == IntegrationMode.ActiveDirectory)
                {
                    connectionConfig.UseDnsForAddress = true;
                    connectionConfig.AuthenticationServerAddresses = null;
                }
                else
                {
                    // This reader throws if the config file lists no address at all.
                    connectionConfig.UseDnsForAddress = false;
                    connectionConfig.AuthenticationServerAddresses = GetAuthenticationServerAddressesFromConfig();
                }
            }


            //AuthenticationServerAccess
            if (connectionConfig.IntegrationMode == IntegrationMode.ActiveDirectory)
            {
                connectionConfig.AuthenticationServerAccess = null;
            }
            else
            {
                var accessOverride = BindingConfig.AuthenticationServerAccessOverride;
                // A non-null override is used as-is, even when it is an empty string, and it skips
                // the decryption done by the file reader.
                if (accessOverride != null)
                {
                    connectionConfig.AuthenticationServerAccess = accessOverride;
                }
                else
                {
                    connectionConfig.AuthenticationServerAccess = GetAuthenticationServerAccessFromConfig();
                }
            }

            connectionConfig.CompatibilityComponent = compatibilityComponent;
            connectionConfig.Compatibility = compatibility;
            connectionConfig.PreferredService = preferredService;
            Logger.Trace("Created connection config for components: {0}", connectionConfig);
            return (connectionConfig);
        }

        /// <summary>
        /// Fully fixed values with no file or override lookups. DNS is used and there are no
        /// addresses or access value.
        /// </summary>
        public static Config CreateForSetup_AD()
        {
            return new Config
            {
                IntegrationMode = WELVALIA.Services.Interfaces.IntegrationMode.ActiveDirectory,
                UseDnsForAddress = true,
                AuthenticationServerAddresses = null,
                AuthenticationServerAccess = null,
                CompatibilityComponent = "setup",
                Compatibility = 10,
                PreferredService = Config.Service.MANAGEMENT,
                PreferredLanguages = null,
                AdditionalBehaviors = null,
            };
        }

        /// <summary>
        /// Before building the config, this sets the process-wide ServicePointManager idle time to
        /// zero, which affects every HTTP service point in the process and not just this
        /// connection. The given address becomes the only entry, and the access value is an empty
        /// string, not null.
        /// </summary>
        public static Config CreateForSetup_Standalone(string address)
        {
            // needed for ESP-15486, maybe a .NET bug?
            ServicePointManager.MaxServicePointIdleTime = 0;

            return new Config
            {
                IntegrationMode = WELVALIA.Services.Interfaces.IntegrationMode.Database,
                UseDnsForAddress = false,
                AuthenticationServerAddresses = new List<string> { address },
                AuthenticationServerAccess = "",
                CompatibilityComponent = "setup",
                Compatibility = 10,
                PreferredService = Config.Service.MANAGEMENT,
                PreferredLanguages = null,
                AdditionalBehaviors = null,
            };
        }

        /// <summary>
        /// Uses the same mode-based logic as CreateForComponents but passes null to the mode reader
        /// and never consults SrvOverride or the access override, so it reflects only what is
        /// stored on this computer.
        /// </summary>
        public static Config CreateForSetup_CurrentComputerConfig()
        {
            var connectionConfig = new Config();

            //IntegrationMode
            connectionConfig.IntegrationMode = WELVALIA.Utilities.IntegrationModeReader.IntegrationMode(null); // to detect working context mode

            //AuthenticationServerAddress
            if (connectionConfig.IntegrationMode == IntegrationMode.ActiveDirectory)
            {
                connectionConfig.UseDnsForAddress = true;
                connectionConfig.AuthenticationServerAddresses = null;
            }
            else
            {
                connectionConfig.UseDnsForAddress = false;
                connectionConfig.AuthenticationServerAddresses = GetAuthenticationServerAddressesFromConfig();
            }

            //AuthenticationServerAccess
            if (connectionConfig.IntegrationMode == IntegrationMode.ActiveDirectory)
            {
                connectionConfig.AuthenticationServerAccess = null;
            }
            else
            {
                connectionConfig.AuthenticationServerAccess = GetAuthenticationServerAccessFromConfig();
            }

            connectionConfig.CompatibilityComponent = "setup";
            connectionConfig.Compatibility = 10;
            connectionConfig.PreferredService = Config.Service.MANAGEMENT;
            Logger.Trace("Created connection config for components: {0}", connectionConfig);
            return (connectionConfig);
        }

        //used for getting the IManagementService to get and upgrade the calling component. Allows auto upgrade to MMCs & server.
        public static Config CreateForCore()
        {
            var connectionConfig = new Config();

            //IntegrationMode
            connectionConfig.IntegrationMode = WELVALIA.Utilities.IntegrationModeReader.IntegrationMode(null); // to detect server mode

            //AuthenticationServerAddress
            if (connectionConfig.IntegrationMode == IntegrationMode.ActiveDirectory)
            {
                connectionConfig.UseDnsForAddress = true;
                connectionConfig.AuthenticationServerAddresses = null;
            }
            else
            {
                connectionConfig.UseDnsForAddress = false;
                connectionConfig.AuthenticationServerAddresses = GetAuthenticationServerAddressesFromConfig();
            }

            //AuthenticationServerAccess
            if (connectionConfig.IntegrationMode == IntegrationMode.ActiveDirectory)
            {
                connectionConfig.AuthenticationServerAccess = null;
            }
            else
            {
                connectionConfig.AuthenticationServerAccess = GetAuthenticationServerAccessFromConfig();
            }

            connectionConfig.CompatibilityComponent = null;
            connectionConfig.Compatibility = 0;
            connectionConfig.PreferredService = Config.Service.MANAGEMENT;
            Logger.Trace("Created connection config for components: {0}", connectionConfig);
            return (connectionConfig);
        }

        /// <summary>
        /// Reads the computer config file afresh on each call. Addresses are collected in the order
        /// primary, secondary, then the ';'-separated others. For example, primary "a", an empty
        /// secondary and others "b;c" give ["a","b","c"].
        /// </summary>
        private static List<string> GetAuthenticationServerAddressesFromConfig()
        {
            var globalAppConfig = new AppConfig(WELVALIAConstants.ComputerConfigFile, false);
            var authServerAddresses = new List<string>();
            var prim = globalAppConfig.GetOrNull("AuthenticationServerAddress");
            if (!string.IsNullOrEmpty(prim))
            {
                authServerAddresses.Add(prim);
            }
            var sec = globalAppConfig.GetOrNull("AuthenticationServerAddress_Secondary");
            if (!string.IsNullOrEmpty(sec))
            {
                authServerAddresses.Add(sec);
            }
            var others = globalAppConfig.GetOrNull("AuthenticationServerAddress_Other");
            if (!string.IsNullOrEmpty(others))
            {
                authServerAddresses.AddRange(others.Split(';'));
            }

            // Empty and missing keys are both skipped above, so reaching zero here means none of
            // the three keys had a value; the error is logged and then thrown.
            if(authServerAddresses.Count == 0)
            {
                Logger.Error("Authentication server address not found in computer config file");
                throw new Exception("Authentication server address not found in computer config file");
            }

            return (authServerAddresses);
        }

        private static string GetAuthenticationServerAccessFromConfig()
        {
            var globalAppConfig = new AppConfig(WELVALIAConstants.ComputerConfigFile, false);
            var access = globalAppConfig.GetOrNull("AuthenticationServerAccess");
            // The stored value is decrypted only when the key is flagged as secured; otherwise the
            // raw string is returned.
            if (access != null && AlrilixConfigKeys.IsSecured("AuthenticationServerAccess"))
            {
                try
                {
                    access = CryptoHelper.DecryptStringFromStringWithIV_Aes(access);
                }
                catch (Exception)
                {
                    Logger.Error("Authentication server access decryption failed");
                    throw new Exception("Authentication server access decryption failed");
                }
            }
            // Only a missing key fails here. An empty string passes through and is returned.
            if (access == null)
            {
                Logger.Error("Authentication server access not found in computer config file");
                throw new Exception("Authentication server access not found in computer config file");
            }
            return (access);
        }
    }
}
