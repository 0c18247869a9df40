/*
 * Lists the installer event kinds, grouped by stage: overall result, version check, prerequisites,
 * component choice, MSI run, post-install tasks and proxy use. Each StringValue attribute gives
 * the string that InstallerEvent records as the event's Name and event_type, so changing one
 * changes the name recorded in statistics.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Installer.Shared.Events
{
    public enum InstallerEventTypes
    {
        [StringValue("installer_success")]         InstallationSuccess,
        [StringValue("installer_failure")]         InstallationFailure,
        [StringValue("installer_exit")]            InstallationExit,
        [StringValue("installer_different_version")] DifferentVersionInstalled,
        [StringValue("installer_prerequisites_running")] RunningPrerequisites,
        /// <summary>
        /// Prerequisite and post-install task results come as Success, Warning and Failure triples.
        /// PrerequisiteResultEvent.Create and ComponentPostInstallTaskResultEvent.Create pick from
        /// these triples by TaskOutcome.
        /// </summary>
        [StringValue("installer_prerequisite_success")]  PrerequisiteSuccess,
        [StringValue("installer_prerequisite_warning")]  PrerequisiteWarning,
        [StringValue("installer_prerequisite_failure")]  PrerequisiteFailure,
        [StringValue("installer_prerequisites_completed")]  PrerequisitesCompleted,
        [StringValue("installer_component_selected")]    ComponentSelected,
        [StringValue("installer_msi_running")]           RunningMsi,
        [StringValue("installer_msi_success")]           MsiSuccess,
        [StringValue("installer_msi_failure")]           MsiFailure,
        [StringValue("installer_post_install_tasks_running")] RunningComponentPostInstallTasks,
        [StringValue("installer_post_install_task_success")]  ComponentPostInstallTaskSuccess,
        [StringValue("installer_post_install_task_warning")]  ComponentPostInstallTaskWarning,
        [StringValue("installer_post_install_task_failure")]  ComponentPostInstallTaskFailure,
        [StringValue("installer_post_install_tasks_completed")]  ComponentPostInstallTasksCompleted,
        [StringValue("installer_using_proxy")] UsingProxy
    }
}
