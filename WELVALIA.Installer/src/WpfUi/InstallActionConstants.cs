/*
 * Holds the English display strings for the wizard: step titles, mode names, per-mode titles for
 * the executing step, the quit confirmation and the cleanup status. These are const, so their
 * values are compiled into every assembly that uses them, and changing one means rebuilding those
 * assemblies too.
 */
using System;

namespace WELVALIA.Installer.WpfUi
{
    public static class InstallActionConstants
    {
        public const string InstallModeStr = "Installation";
        public const string UpgradeModeStr = "Upgrade";
        public const string UninstallModeStr = "Uninstallation";
        /// <summary>
        /// ModifyModeStr and ExecutingModifyStr have the same text, as do UpgradeModeStr and
        /// ExecutingUpgradeStr. They are still separate constants, so each one can be changed
        /// without affecting the other.
        /// </summary>
        public const string ModifyModeStr = "Change/Repair/Remove";
        public const string ChangeModeStr = "Change";
        public const string RepairModeStr = "Repair";
        public const string CleanupModeStr = "Installer";
        public const string DisplayLicenseStr = "Review Terms of Use";
        public const string IntegrationModeStr = "Deployment Type";
        public const string StartupChecksStr = "Perform startup checks";
        public const string SelectComponentsStr = "Select components";
        public const string IntegrationConfigStr = "Authentication Server access";
        public const string ProductConfigStr = "Advanced configuration";
        public const string WebAdminConfigStr = "Web Admin configuration";
        public const string ElasticsearchConfigStr = "Reporting Engine configuration";
        public const string ComponentChecksStr = "Check prerequisites";
        public const string CanUninstallStr = "Confirm removal";
        public const string AdditionalConfigStr = "Additional configuration";
        public const string InstallModeSelectionStr = "Select installation mode";
        public const string InstallModeSelectionConfirmStr = "Confirm installation mode";
        public const string ExecutingInstallStr = "Install";
        public const string ExecutingUpgradeStr = "Upgrade";
        public const string ExecutingUninstallStr = "Uninstall";
        public const string ExecutingModifyStr = "Change/Repair/Remove";
        public const string ExecutingRepairStr = "Repair";
        public const string ExecuteCompleteStr = "Complete";
        public const string ExitRequestStr = "Are you sure the want to quit the installer?";
        public const string CleanupStatusStr = "Performing the cleanup...";
    }
}
