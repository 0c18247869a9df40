/*
 * Base class for installable web app components. It stores the post-install task factory and the
 * install and uninstall prerequisite lists passed in. Subclasses supply a registry key name and
 * their web app registrations, and GetPostInstallTasks combines these with the title to ask the
 * factory for post-install tasks.
 */
using System.Collections.Generic;
using System.Security.Principal;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.PostApply;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using NLog;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Network;
using static WELVALIA.Installer.Shared.PostApply.ConfigureIisFilterTask;

namespace WELVALIA.Installer.Shared.Components
{
    public abstract class WebAppComponentBase : InstallableComponentBase, IWebAppComponent
    {
        private readonly WELVALIA.Installer.Shared.PostApply.WebAppTaskFactory _taskFactory;

        /// <summary>
        /// Subclasses return the key name that is passed to the task factory for post-install
        /// tasks.
        /// </summary>
        public abstract string RegistryKey
        {
            get;
        }

        /// <summary>
        /// Subclasses describe each web application to register; the list is read each time tasks
        /// are requested.
        /// </summary>
        protected abstract List<WebAppRegistrationInfo> WebAppRegistrations
        {
            get;
        }

        protected WebAppComponentBase(WELVALIA.Installer.Shared.PostApply.WebAppTaskFactory taskFactory, string title, IList<ITask> prerequisites,
            IList<ITask> uninstallPrerequisites) : base(title)
        {
            _taskFactory = taskFactory;
            // Both lists are kept by reference rather than copied, so subclass constructors can
            // add to them after this constructor runs.
            this.Prerequisites = prerequisites;
            this.UninstallPrerequisites = uninstallPrerequisites;
        }

        // The rest of the IWebAppComponent interface consists of GetPostInstallTasks, which gets defined generically by
        // the abstract class here.
        public IEnumerable<ITask> GetPostInstallTasks(bool noDomainAdminMode)
        {
            // The abstract properties are read at this point, so a subclass's values must be ready
            // before tasks are requested.
            return _taskFactory.CreatePostInstallTasks(Title, RegistryKey, WebAppRegistrations, noDomainAdminMode);
        }
    }
}
