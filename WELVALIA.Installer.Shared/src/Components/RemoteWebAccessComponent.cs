/*
 * Describes the Remote Web Access web app for installation. It adds its own prerequisite to the
 * lists it is given and reports one IIS registration, built from that prerequisite's web root and
 * app pool account. The base class turns this registration, the title and the registry key into
 * post-install tasks.
 */
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.PostApply;
using static WELVALIA.Installer.Shared.PostApply.ConfigureIisFilterTask;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Network;
using System.Collections.Generic;

namespace WELVALIA.Installer.Shared.Components
{
    /// <summary>
    /// Remote Web Access component: one registration whose first flag comes from the prerequisite's
    /// UsesFakeFiles instead of a fixed false.
    /// </summary>
    public class RemoteWebAccessComponent : WebAppComponentBase
    {
        /// <summary>
        /// Kept because WebAppRegistrations reads its values on every call, not only at
        /// construction.
        /// </summary>
        private readonly RemoteWebAccessPrereqBase _rwaPreReq;

        public RemoteWebAccessComponent(WELVALIA.Installer.Shared.PostApply.WebAppTaskFactory taskFactory, RemoteWebAccessPrereqBase rwaPreReq,
            IList<ITask> prerequisites, IList<ITask> uninstallPrerequisites) : base(
                taskFactory,
                InstallableComponentTitles.RemoteWebAccess.GetStringValue(),
                prerequisites, uninstallPrerequisites)
        {
            // Stored before the Add so that the field and the list entry are the same object.
            _rwaPreReq = rwaPreReq;
            // Appended to the list passed in, which the other web app components also share.
            this.Prerequisites.Add(_rwaPreReq);
        }

        /// <summary>
        /// Built anew on each read, so current prerequisite values go into every new task list.
        /// </summary>
        protected override List<WebAppRegistrationInfo> WebAppRegistrations
        {
            get
            {
                return new List<WebAppRegistrationInfo>()
                {
                    new WebAppRegistrationInfo(
                        _rwaPreReq.WebRoot,
                        Pipeline.Integrated,
                        AssetServer.VirtualPathProvider,
                        _rwaPreReq.AppPoolAccountSid,
                        _rwaPreReq.AppPoolAccountName,
                        _rwaPreReq.UsesFakeFiles,
                        false)
                };
            }
        }

        public override string RegistryKey
        {
            // Name given to the post-install tasks as this component's registry key.
            get { return "RemoteWebAccess"; }
        }
    }
}
