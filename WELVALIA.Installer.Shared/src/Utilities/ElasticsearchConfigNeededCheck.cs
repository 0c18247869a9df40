/*
 * Decides whether the installer must ask for Elasticsearch settings. The answer depends on the
 * install mode, whether "Reports_Elasticsearch" is among the selected features, and whether it is
 * already installed. If the check itself throws, for example because a list is null, it falls back
 * to Needed.
 */
using System;
using WELVALIA.Installer.Shared.Enums;
using NLog;

namespace WELVALIA.Installer.Shared.Utilities
{
    public static class ElasticsearchConfigNeededCheck
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static ElasticsearchConfigStatus ElasticsearchConfigNeeded(InstallationModes installMode, System.Collections.Generic.List<string> selectedFeatures, System.Collections.Generic.List<string> featuresCurrentlyPresent)
        {
            Logger.Trace("Checking if elasticsearch config is needed");

            try
            {
                if (selectedFeatures.Contains("Reports_Elasticsearch"))
                {
                    Logger.Trace("Elasticsearch selected");
                    // HasFlag is true when every bit set in installMode is also set in UpgradeAll.
                    // So a single upgrade mode or a combination of them both count, and a mode
                    // whose value is zero also passes. Upgrades keep the existing configuration.
                    if (InstallationModes.UpgradeAll.HasFlag(installMode)) // check if in any of the upgrade modes
                    {
                        Logger.Trace("Upgrading. Elasticsearch config not needed.");
                        return ElasticsearchConfigStatus.None;
                    }
                    // During Modify, adding Elasticsearch needs configuration, but re-selecting an
                    // existing install only offers it as optional. Any other non-upgrade mode,
                    // such as a fresh install, always needs it.
                    if (installMode == InstallationModes.Modify)
                    {
                        if (featuresCurrentlyPresent.Contains("Reports_Elasticsearch"))
                        {
                            Logger.Trace("Elasticsearch already present. Elasticsearch config is optional.");
                            return ElasticsearchConfigStatus.Optional;
                        }
                        Logger.Trace("Elasticsearch not present. Elasticsearch config is needed.");
                        return ElasticsearchConfigStatus.Needed;
                    }
                    Logger.Trace("Not modifying. Elasticsearch config is needed.");
                    return ElasticsearchConfigStatus.Needed;
                }
                Logger.Trace("Elasticsearch not selected");
                return ElasticsearchConfigStatus.None;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error during ElasticsearchConfigNeeded check.");
                // If the check fails, it asks for configuration rather than skip it.
                return ElasticsearchConfigStatus.Needed;
            }
        }
    }
}
