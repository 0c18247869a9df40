/*
 * Base for ADFS components. It keeps the task factory and replaces the inherited empty
 * prerequisite lists with the caller's lists. It builds post-install tasks by passing the title,
 * the subclass's registry key and registration info, and the no-domain-admin flag to the factory.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.PostApply;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;

namespace WELVALIA.Installer.Shared.Components
{
    public abstract class ADFSComponentBase : InstallableComponentBase, IADFSComponent
    {
        protected readonly ADFSTaskFactory _taskFactory;

        protected ADFSComponentBase(ADFSTaskFactory taskFactory, string title, IList<ITask> prerequisites, IList<ITask> uninstallPrerequisites)
            : base(title)
        {
            _taskFactory = taskFactory;
            Prerequisites = prerequisites;
            UninstallPrerequisites = uninstallPrerequisites;
        }

        public IEnumerable<ITask> GetPostInstallTasks(bool noDomainAdminMode)
        {
            return _taskFactory.CreatePostInstallTasks(Title, RegistryKey, ADFSRegistration, noDomainAdminMode);
        }

        public abstract string RegistryKey { get; }
        protected abstract ADFSRegistrationInfo ADFSRegistration { get; }
    }
}
