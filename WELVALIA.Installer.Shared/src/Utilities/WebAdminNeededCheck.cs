/*
 * Decides whether the installer must ask for web console administrator credentials, returning
 * None, Optional or Needed. It checks, in this order, the repair flag, the install mode and
 * whether other Authentication Servers are registered, and the first match wins.
 */
using System;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Services.Interfaces;
using NLog;

namespace WELVALIA.Installer.Shared.Utilities
{
    public static class WebAdminNeededCheck
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Repair and upgrades from 2.7 or later never ask for the web console administrator;
        /// Modify, or an install next to Authentication Servers that already share the storage
        /// (and its administrators), makes it optional; otherwise it is needed.
        /// </summary>
        public static WebConsoleAdminCredentialsStatus WebAdminNeeded(IntegrationMode integrationMode, InstallationModes installMode, string dbType, string dbConnectionString, bool repairing)
        {
            Logger.Trace("Checking if web admin config is needed");

            try
            {
                // Tested before the server lookup, so a repair or upgrade returns None without
                // querying DNS or the database.
                if (repairing || installMode == InstallationModes.Upgrade27OrLater)
                {
                    Logger.Trace("Repairing or upgrading. Web admin config not needed.");
                    return WebConsoleAdminCredentialsStatus.None;
                }
                if (installMode == InstallationModes.Modify)
                {
                    Logger.Trace("Modifying. Web admin config is optional.");
                    return WebConsoleAdminCredentialsStatus.Optional;
                }
                // Any registered server whose hostname differs, ignoring case, from this
                // computer's fully qualified name counts, so a list holding only this computer
                // still leads to Needed.
                if (ServersUtil.OtherServersExist(integrationMode, dbType, dbConnectionString))
                {
                    Logger.Trace("Other Authentication Servers exist. Web admin config is optional.");
                    return WebConsoleAdminCredentialsStatus.Optional;
                }
                Logger.Trace("No other Authentication Server. Web admin config is needed.");
                return WebConsoleAdminCredentialsStatus.Needed;
            }
            catch (Exception ex)
            {
                // Any exception in these checks falls back to Needed, so the credentials are asked
                // for rather than skipped.
                Logger.Error(ex, "Error during WebAdminNeeded check.");
                return WebConsoleAdminCredentialsStatus.Needed;
            }
        }
    }
}
