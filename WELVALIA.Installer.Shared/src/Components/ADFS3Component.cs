/*
 * Defines the ADFS 3 installable component. The constructor takes the caller's install and
 * uninstall prerequisite lists and appends four more checks to the install list. The two overrides
 * supply the registry key name and the registration info that the base class hands to the task
 * factory when it builds post-install tasks.
 */
using WELVALIA.Installer.Shared.PostApply;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Utilities;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Installer.Shared.Components
{
    public class ADFS3Component : ADFSComponentBase
    {
        public ADFS3Component(ADFSTaskFactory taskFactory, IList<ITask> prerequisites, IList<ITask> uninstallPrerequisites)
            : base(taskFactory, InstallableComponentTitles.ADFS3.GetStringValue(), prerequisites, uninstallPrerequisites)
        {
            ITask net45Full = PrerequisiteFactory.Get<DotNet45FullPrereq>();
            ITask adfsService = PrerequisiteFactory.Get<ADFSServicePrereq>();
            ITask powerShellAvailability = PrerequisiteFactory.Get<PowerShellAvailabilityPrereq>();
            ITask effPowerShell = PrerequisiteFactory.Get<ADFS3PowerShellCommandPrereq>();
            // The base stores the caller's list by reference, so these four additions land in the
            // same list object the caller passed in and are visible to it.
            Prerequisites.Add(net45Full);
            Prerequisites.Add(adfsService);
            Prerequisites.Add(powerShellAvailability);
            Prerequisites.Add(effPowerShell);
        }

        public override string RegistryKey
        {
            get { return "ADFS3"; }
        }
        protected override ADFSRegistrationInfo ADFSRegistration
        {
            get { return new ADFSRegistrationInfo(ADFSVersion.ADFS3); }
        }
    }
}
