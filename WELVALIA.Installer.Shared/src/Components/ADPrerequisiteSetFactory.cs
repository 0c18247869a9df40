using System.Collections.Generic;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.Components
{
	/// <summary>
	/// Provider of iteration sets for AD integration configuration.
	/// </summary>
	public class ADPrerequisiteSetFactory : PrerequisiteFactoryBase, IPrerequisiteSetFactory
	{
		/// <summary>
		/// Logger instance.
		/// </summary>
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Factory of installable components.
		/// </summary>
		private readonly InstallableComponentFactory _installableComponentFactory;

		/// <summary>
		/// Domain helper to get domain name, and then domain class name.
		/// </summary>
		private readonly DomainHelper _domainHelper;

		/// <summary>
		/// Indication of installation starting without domain admin credentials. In that case,
		/// postponing prerequisites might not be really achieved.
		/// </summary>
		private readonly bool _isNoDomainAdminMode;

		/// <summary>
		/// Constructor providing instance created using <cref>InstallableComponentFactory</cref>.
		/// </summary>
		/// <param name="installableComponentFactory">Instance of factory.</param>
		/// <param name="domainHelper">Network domain state helper.</param>
		/// <param name="isNoDomainAdminMode">Indication of installation starting without domain admin credentials.</param>
		public ADPrerequisiteSetFactory(InstallableComponentFactory installableComponentFactory, DomainHelper domainHelper, bool isNoDomainAdminMode)
		{
			// The domain helper and the no-domain-admin flag are kept so that later checks can be
			// passed to the core detection step and used by the domain admin decisions.
			_installableComponentFactory = installableComponentFactory;
			_domainHelper = domainHelper;
			_isNoDomainAdminMode = isNoDomainAdminMode;
		}

		/// <summary>
		/// Returns set of initial prerequisites.
		/// </summary>
		/// <returns>Set of initial prerequisites.</returns>
		public List<ITask> initialPrereqs()
		{
			// These checks are run before anything else: domain membership, whether elevation is
			// possible, container location and the minimum OS level.
			return new List<ITask>
			{
				PrerequisiteFactory.Get<DomainMemberPrereq>(),
				PrerequisiteFactory.Get<ElevatedProcessPrereq_ElevationPossible>(),
				PrerequisiteFactory.Get<ADContainersLocationPrereq>(),
				PrerequisiteFactory.Get<Win10OrServer2012R2OrLaterPrerequisite>()
			};
		}

		/// <summary>
		/// Returns prerequisite for commencing CORE detection prerequisite step.
		/// </summary>
		/// <param name="additionalDiscoveredPrereqs">List of additional prerequisites that will be appended to ones already
		/// in the set.</param>
		public ITask detectCorePrereq(List<ITask> additionalDiscoveredPrereqs)
		{
			// The detection step is handed the extra checks so it can add them to the set once a
			// core has been found, together with those it discovers itself.
			return new DetectADCoreAndAddMorePrereqsPrereq(_domainHelper, _installableComponentFactory, additionalDiscoveredPrereqs, _isNoDomainAdminMode);
		}

		/// <summary>
		/// Returns set of extra prerequisites modified based on parameters.
		/// </summary>
		/// <param name="featuresToInstall">Features being installed.</param>
		/// <param name="uninistallingCoreFeature">Indication of whether core feature is uninstalled.</param>
		/// <param name="integrationConfigNeeded">Indication of whether integration configuration is needed.</param>
		/// <param name="upgrading">Indication whether core is installed.</param>
		/// <returns>Collection of extra prerequisites based on parameters.</returns>
		public List<ITask> extraPrereqs(List<string> featuresToInstall, bool uninistallingCoreFeature, bool integrationConfigNeeded, bool upgrading)
		{
			List<ITask> extraPrereqs = new List<ITask>();

			PrereqUtils prereqsUtils = new PrereqUtils();

			// Each check below is added only when the chosen features call for it, so an empty
			// feature list can give an empty result.
			if(prereqsUtils.NeedsPingProvPrereq_Install(featuresToInstall))
			{
				extraPrereqs.Add(Prereq<SystemConnectivityPrereq>());
			}

			// When the core feature is being removed in the same run, the core ping is skipped,
			// because the core may not be there to answer.
			if (prereqsUtils.NeedsPingCorePrereq_Install(featuresToInstall) && !uninistallingCoreFeature)
			{
				extraPrereqs.Add(Prereq<PingCorePrereq>());
			}

			// Whether domain admin rights are needed depends on the features, the no-domain-admin
			// mode and the domain state, and that decision is made by PrereqUtils.
			if (prereqsUtils.NeedsDomainAdminPrereq_Install(featuresToInstall, _isNoDomainAdminMode, _domainHelper))
			{
				extraPrereqs.Add(Prereq<DomainAdminPrereq>());
			}

			// On upgrade, the OS level is checked again even though it is already in the initial
			// list.
			if (upgrading)
			{
				extraPrereqs.Add(Prereq<Win10OrServer2012R2OrLaterPrerequisite>());
			}

			return extraPrereqs;
		}

		/// <summary>
		/// Returns set of extra prerequisites modified based on parameters, for uninstall.
		/// </summary>
		/// <param name="featuresBeingUninstalled">Features being uninstalled.</param>
		/// <returns>Collection of extra prerequisites based on parameters.</returns>
		public List<ITask> extraPrereqs_uninstall(List<string> featuresBeingUninstalled)
		{
			List<ITask> extraPrereqs = new List<ITask>();

			PrereqUtils prereqsUtils = new PrereqUtils();

			if (prereqsUtils.NeedsDomainAdminPrereq_Uninstall(featuresBeingUninstalled, _isNoDomainAdminMode, _domainHelper))
			{
				extraPrereqs.Add(Prereq<DomainAdminPrereq_Uninstall>());
			}

			return extraPrereqs;
		}

		/// <summary>
		/// Returns extra prerequisites based on parameters, for change.
		/// </summary>
		/// <param name="changingCoreFeature">Indication of change where the Core feature is changing.</param>
		/// <returns>Extra prerequisites.</returns>
		public List<ITask> extraPrereqs_change(bool changingCoreFeature)
		{
			// A change never adds any checks, whatever the argument is; the parameter is not read.
			List<ITask> extraPrereqs = new List<ITask>();

			return extraPrereqs;
		}
	}
}
