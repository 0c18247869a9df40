/*
 * Builds the ordered task lists that install or remove an AD FS authentication adapter, for AD FS
 * 3 only; any other version throws ArgumentException before a list is returned. Post-install does
 * five things in order: it grants the service account access to the computer config file,
 * registers the adapter, adds it to the global policy, records the installed status and restarts
 * AD FS. Pre-uninstall runs the AD FS steps with policy removal before unregistration, and revokes
 * the file permission last. The subclass first works out whether the AD FS service account is a
 * computer, managed service or user account. It then puts a group-membership task at the front and
 * appends the base post-install list.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Network;
using JetBrains.Annotations;
using NLog;

namespace WELVALIA.Installer.Shared.PostApply
{
    public class ADFSTaskFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        [UsedImplicitly]
        public ADFSTaskFactory()
        {
        }

        /// <summary>
        /// The tasks are added in a fixed sequence, from the permission grant through to the
        /// restart. noDomainAdminMode is not read in this method; the subclass override passes it
        /// to its group-membership task.
        /// </summary>
        public virtual List<ITask> CreatePostInstallTasks(string appName, string appRegKey, ADFSRegistrationInfo regInfo, bool noDomainAdminMode)
        {
            var tasks = new List<ITask>();
            if (regInfo.ADFSVersion == ADFSVersion.ADFS3)
            {
                var account = ADFSHelper.GetADFSServiceUserName();
                // An account name ending in "$" is reduced with DomainHelper.ExtractUsername
                // before the grant; any other name is passed through unchanged.
                tasks.Add(new GrantComputerConfigPermissionsTask(appName, GrantComputerConfigPermissionsTask.Action.Enable,
                    account.EndsWith("$")
                        ? DomainHelper.ExtractUsername(account)
                        : account));
                // Registration is queued before ConfigureADFS3Task, whose enable step adds the
                // adapter's provider name to the global authentication policy.
                tasks.Add(new RegisterADFS3Task(RegisterADFS3Task.Action.Enable));
                tasks.Add(new ConfigureADFS3Task(ConfigureADFS3Task.Action.Enable));
                tasks.Add(new UpdateADFSInstalledStatusTask(appRegKey, appName, regInfo,
                    UpdateAppInstalledStatusTask.Action.Enable));
                // The restart is queued after the registration, policy and status tasks, so it
                // follows every AD FS change in the list.
                tasks.Add(new RestartADFS3Task());
            }
            else
            {
                // Throwing here means a caller never receives a list for an unsupported version;
                // the message shows the enum's string value.
                throw new ArgumentException(string.Format("Invalid AD FS version: {0}", StringEnums.GetStringValue(regInfo.ADFSVersion)));
            }
            return tasks;
        }

        /// <summary>
        /// This method is static, so ADADFSTaskFactory cannot override it, and both factories
        /// produce the same uninstall list. The adapter is taken out of the global policy before it
        /// is unregistered, which reverses the install order.
        /// </summary>
        public static List<ITask> CreatePreUninstallTasks(string appName, string appRegKey, ADFSRegistrationInfo regInfo, bool upgrading)
        {
            var tasks = new List<ITask>();
            if (regInfo.ADFSVersion == ADFSVersion.ADFS3)
            {
                tasks.Add(new ConfigureADFS3Task(ConfigureADFS3Task.Action.Disable));
                tasks.Add(new RegisterADFS3Task(RegisterADFS3Task.Action.Disable));
                tasks.Add(new UpdateADFSInstalledStatusTask(appRegKey, appName, regInfo,
                    UpdateAppInstalledStatusTask.Action.Disable));
                tasks.Add(new RestartADFS3Task());
                // During an upgrade the permission on the computer config file is left in place,
                // so the list has four tasks instead of five.
                if (upgrading)
                {
                    Logger.Trace("AD FS: Skipping computer config permission task while upgrading.");
                }
                else
                {
                    // The account name is reduced the same way as on install, so the revoked name
                    // matches the granted one.
                    var account = ADFSHelper.GetADFSServiceUserName();
                    tasks.Add(new GrantComputerConfigPermissionsTask(appName,
                        GrantComputerConfigPermissionsTask.Action.Disable,
                        account.EndsWith("$")
                            ? DomainHelper.ExtractUsername(account)
                            : account));
                }
            }
            else
            {
                throw new ArgumentException(string.Format("Invalid AD FS version: {0}", StringEnums.GetStringValue(regInfo.ADFSVersion)));
            }
            return tasks;
        }
    }

    /// <summary>
    /// Extends the post-install list with Active Directory group membership for the AD FS service
    /// account. The uninstall list still comes from the static base method.
    /// </summary>
    public class ADADFSTaskFactory : ADFSTaskFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly DomainHelper _domainHelper;

        public ADADFSTaskFactory(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }

        /// <summary>
        /// The account is resolved before any task is created, so a lookup failure or a null name
        /// throws instead of returning a partial list.
        /// </summary>
        public override List<ITask> CreatePostInstallTasks(string appName, string appRegKey, ADFSRegistrationInfo regInfo, bool noDomainAdminMode)
        {
            var ad = new AlrilixAdAccountManager(_domainHelper);
            var tasks = new List<ITask>();
            var account = ADFSHelper.GetADFSServiceUserName();
            if (account == null)
            {
                throw new WelvaliaException("Cannot determine AD FS service username");
            }
            AlrilixAdAccount acc;
            // When the service runs as LocalSystem, the account added is the machine's own
            // computer account, with its name normalized by DomainHelper.
            if (account == "LocalSystem")
            {
                acc = new AlrilixAdComputerAccount(_domainHelper, 
                    DomainHelper.NormalizeComputerName(Environment.MachineName));
                Logger.Trace("Adding computer {0} to the ALRILIX Services group (AD FS)", Environment.MachineName);
            }
            else if (account.EndsWith("$"))
            {
                // A name ending in "$" is wrapped as a managed service account and any other name
                // as a domain user; both get the name extracted by DomainHelper.
                acc = new AlrilixManagedServiceAccount(_domainHelper,
                    DomainHelper.ExtractUsername(account));
                Logger.Trace("Adding managed service account {0} to the ALRILIX Services group (AD FS)", account);
            }
            else
            {
                acc = new AlrilixAdUserAccount(_domainHelper,
                    DomainHelper.ExtractUsername(account));
                Logger.Trace("Adding user {0} to the ALRILIX Services group (AD FS)", account);
            }
            // The account is added to the group exposed as AuthClients. This task comes before
            // every task from the base list.
            tasks.Add(new UpdateGroupMembershipTask(appName, acc, ad.AuthClients, UpdateGroupMembershipTask.Action.Add,
                noDomainAdminMode));
            // The base call looks up the service account name again. It throws ArgumentException
            // for a version other than AD FS 3, and only after the account checks above have run.
            tasks.AddRange(base.CreatePostInstallTasks(appName, appRegKey, regInfo, noDomainAdminMode));
            return tasks;
        }
    }
}
