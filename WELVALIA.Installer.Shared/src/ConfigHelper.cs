/*
 * Maps an integration mode and installer user to the object that sets permissions on the
 * configuration file, so callers can work with the shared base type whatever the mode.
 */
using System;
using NLog;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Config;
using WELVALIA.Utilities;

namespace WELVALIA.Installer.Shared
{
    public static class ConfigHelper
    {
        /// <summary>
        /// Only ActiveDirectory and Database are supported; any other mode throws
        /// InvalidOperationException. includeServiceAccountIfNeeded affects only ActiveDirectory.
        /// </summary>
        public static ConfigFileSystemPermissionsBase GetConfigFilePermissions(IntegrationMode integrationMode, string installerUser, bool includeServiceAccountIfNeeded)
        {
            switch (integrationMode)
            {
                case IntegrationMode.ActiveDirectory:
                    // The flag is passed through unchanged, so the ActiveDirectory permissions
                    // type decides how it affects the result.
                    return new ADConfigFileSystemPermissions(installerUser, includeServiceAccountIfNeeded);
                case IntegrationMode.Database:
                    // Database mode takes only the installer user, so the flag is ignored here.
                    return new NonADConfigFileSystemPermissions(installerUser);
                default:
                    throw new InvalidOperationException($"Unhandled mode {integrationMode.ToString()} when handling permissions for config");
            }
        }
    }
}
