/*
 * Supplies the prerequisite task lists for the non-AD setup path at each stage: a starting set of
 * elevation and OS-version checks, a task that detects the core install, and extra sets picked
 * from the install, uninstall and change options. Each method builds a new list on every call, so
 * callers can add to or change the result without affecting later calls.
 */
using System.Collections.Generic; 
using WELVALIA.Installer.Shared.Tasks;
using NLog;
using TaskList = System.Collections.Generic.List<WELVALIA.Installer.Shared.Tasks.ITask>; 
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Utilities;

namespace WELVALIA.Installer.Shared.Components
{
    public class NonADPrerequisiteSetFactory : PrerequisiteFactoryBase, IPrerequisiteSetFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NonADPrerequisiteSetFactory()
        {
        }

        /// <summary>
        /// Both checks come from PrerequisiteFactory.Get, while the option-driven sets below use
        /// Prereq&lt;T&gt;() instead.
        /// </summary>
        public List<ITask> initialPrereqs()
        {
            return (new List<ITask>()
            {
                PrerequisiteFactory.Get<ElevatedProcessPrereq_ElevationPossible>(),
                PrerequisiteFactory.Get<Win10OrServer2012R2OrLaterPrerequisite>(),
            });
        }

        public ITask detectCorePrereq(List<ITask> additionalDiscoveredPrereqs)
        {
            // A new detection task is created on each call and does not depend on the list passed
            // in.
            return (new DetectNonADCoreAndAddMorePrereqsPrereq());
        }

        public List<ITask> extraPrereqs(List<string> featuresToInstall, bool uninistallingCoreFeature, bool integrationConfigNeeded, bool upgrading)
        {
            List<ITask> prereqs = new List<ITask>();
            PrereqUtils utils = new PrereqUtils();
            // PrereqUtils decides from the requested feature names whether the connectivity check
            // applies.
            if (utils.NeedsPingProvPrereq_Install(featuresToInstall))
            {
                prereqs.Add(Prereq<SystemConnectivityPrereq>());
            }

            if (integrationConfigNeeded)
            {
                prereqs.Add(Prereq<VerifyInvitationPrereq>());
            }

            // On an upgrade the OS-version check is also added to this list.
            if (upgrading)
            {
                prereqs.Add(Prereq<Win10OrServer2012R2OrLaterPrerequisite>());
            }

            return prereqs;
        }

        public List<ITask> extraPrereqs_uninstall(List<string> featuresBeingUninstalled)
        {
            // Uninstalling needs no extra checks on this path, so the result is an empty list that
            // callers may still add to.
            return (new List<ITask>()
            {
            });
        }

        public List<ITask> extraPrereqs_change(bool changingCoreFeature)
        {
            List<ITask> prereqs = new List<ITask>();
            // For example, passing true gives a one-item list holding the change-blocking check,
            // and false gives an empty list.
            if (changingCoreFeature)
            {
                prereqs.Add(Prereq<CannotChangeCorePrereq>());
            }

            return prereqs;
        }
    }
}
