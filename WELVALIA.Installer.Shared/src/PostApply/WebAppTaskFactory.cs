/*
 * Turns a component's web app registrations into ordered task lists for install and uninstall. For
 * each registration, install adds a permission grant, an IIS filter enable, an installed-status
 * registry update and a warm-up. Uninstall runs roughly in reverse: it disables the status and the
 * filter, then the permissions. The directory-aware subclass puts group-membership tasks for every
 * app pool account ahead of the base install tasks.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.PostApply
{
    public class WebAppTaskFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public virtual List<ITask> CreatePostInstallTasks(string appName, string appRegKey, List<WebAppRegistrationInfo> regInfo, bool noDomainAdminMode)
        {
            List<ITask> tasks = new List<ITask>();
            // Tasks are grouped per registration. Two registrations give eight tasks, in the order
            // grant, filter, status, warm-up for the first and then the same for the second. An
            // empty list gives no tasks.
            foreach(WebAppRegistrationInfo ri in regInfo)
            {
                Logger.Trace("regInfo (install): {0}, {1}, {2}, {3}", ri.WebRoot, ri.UsesSessionEnabling, ri.UsesFakeFiles, ri.Pipeline);

                // security permissions & IIS filtering
                tasks.Add(new GrantComputerConfigPermissionsTask(appName, GrantComputerConfigPermissionsTask.Action.Enable, ri.AppPoolAccountName));
                tasks.Add(new ConfigureIisFilterTask(appName, ri, ConfigureIisFilterTask.Action.Enable));

                // registry
                tasks.Add(new UpdateWebAppInstalledStatusTask(appRegKey, appName, ri, UpdateAppInstalledStatusTask.Action.Enable));

                // Warm up web app
                tasks.Add(new WarmUpWebAppTask(appName, ri));
            }
            
            return tasks;
        }

        /// <summary>
        /// This method is static, so it cannot be overridden and the directory-aware subclass
        /// leaves uninstall unchanged. The registry status is disabled first, before the IIS
        /// filter.
        /// </summary>
        public static List<ITask> CreatePreUninstallTasks(string appName, string appRegKey, List<WebAppRegistrationInfo> regInfo, bool upgrading)
        {
            List<ITask> tasks = new List<ITask>();
            foreach (WebAppRegistrationInfo ri in regInfo)
            {
                Logger.Trace("regInfo (uninstall): {0}, {1}, {2}, {3}", ri.WebRoot, ri.UsesSessionEnabling, ri.UsesFakeFiles, ri.Pipeline);

                // registry
                tasks.Add(new UpdateWebAppInstalledStatusTask(appRegKey, appName, ri, UpdateAppInstalledStatusTask.Action.Disable));

                // remove modules & variables
                tasks.Add(new ConfigureIisFilterTask(appName, ri, ConfigureIisFilterTask.Action.Disable));

                // security permissions
                if (upgrading)
                {
                    // During an upgrade the computer config permissions are kept, so only the
                    // status and filter tasks are added for each registration.
                    Logger.Trace("Web App(s): Skipping computer config permission task while upgrading.");
                }
                else
                {
                    tasks.Add(new GrantComputerConfigPermissionsTask(appName, GrantComputerConfigPermissionsTask.Action.Disable, ri.AppPoolAccountName));
                }
            }

            return tasks;
        }
    }

    public class ADWebAppTaskFactory : WebAppTaskFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly DomainHelper _domainHelper;

        public ADWebAppTaskFactory(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }

        public override List<ITask> CreatePostInstallTasks(string appName, string appRegKey, List<WebAppRegistrationInfo> regInfo, bool noDomainAdminMode)
        {
            // One account manager serves the whole call. Each registration's app pool account is
            // loaded by SID while the list is being built, so any lookup error surfaces from this
            // method before any task executes.
            AlrilixAdAccountManager manager = new AlrilixAdAccountManager(_domainHelper);
            List<ITask> tasks = new List<ITask>();
            foreach (WebAppRegistrationInfo ri in regInfo)
            {
                Logger.Trace("regInfo (install): {0}, {1}, {2}, {3}", ri.WebRoot, ri.UsesSessionEnabling, ri.UsesFakeFiles, ri.Pipeline);
                
                // AD adjustments
                tasks.Add(new UpdateGroupMembershipTask(appName, manager.LoadAccount(ri.AppPoolAccountSid), manager.AuthClients, UpdateGroupMembershipTask.Action.Add, noDomainAdminMode));
            }

            // Group tasks come first. With two registrations the list is two group-membership
            // tasks followed by the eight base tasks.
            tasks.AddRange(base.CreatePostInstallTasks(appName, appRegKey, regInfo, noDomainAdminMode));

            return tasks;
        }
    }
}
