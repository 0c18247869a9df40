/*
 * Builds the prerequisite task lists for each installer path: the initial checks, a core
 * prerequisite detected after the extra ones are found, and extra lists for install, uninstall and
 * change.
 */
using WELVALIA.Constants;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using System.Collections.Generic;
using System.Management;

namespace WELVALIA.Installer.Shared.Components
{
	public interface IPrerequisiteSetFactory
	{
		List<ITask> initialPrereqs();
		ITask detectCorePrereq(List<ITask> additionalDiscoveredPrereqs);

		/// <summary>
		/// Takes the features chosen for installation plus three mode flags; the uninstall and
		/// change variants below take narrower inputs.
		/// </summary>
		List<ITask> extraPrereqs(List<string> featuresToInstall, bool uninistallingCoreFeature, bool integrationConfigNeeded, bool upgrading);
		List<ITask> extraPrereqs_uninstall(List<string> featuresBeingUninstalled);
		List<ITask> extraPrereqs_change(bool changingCoreFeature);
	}
}
