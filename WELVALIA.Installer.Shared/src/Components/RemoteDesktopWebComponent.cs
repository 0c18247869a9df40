/*
 * Defines the web app component titled by InstallableComponentTitles.Rdweb. It adds a .NET 4.0
 * full prerequisite and the supplied rdweb prerequisite to the component's prerequisites. It also
 * builds its single web app registration from that prerequisite's web root and app pool account.
 * The base class passes this registration and the registry key to the post-install task factory.
 */
using System.Collections.Generic;

using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.PostApply;
using static WELVALIA.Installer.Shared.PostApply.ConfigureIisFilterTask;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using Microsoft.Web.Administration;
using System.Security.Principal;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Components
{
    public class RemoteDesktopWebComponent : WebAppComponentBase
    {
        /// <summary>
        /// Holds the same prerequisite object that was added to Prerequisites, and the registration
        /// below reads its properties.
        /// </summary>
        private readonly RemoteDesktopWebPrereqBase _rdwebPreReq;

        public RemoteDesktopWebComponent(WELVALIA.Installer.Shared.PostApply.WebAppTaskFactory taskFactory,
            RemoteDesktopWebPrereqBase rdwebPreReq, IList<ITask> prerequisites, IList<ITask> uninstallPrerequisites) :
            base(
                taskFactory,
                InstallableComponentTitles.Rdweb.GetStringValue(),
                prerequisites, uninstallPrerequisites)
        {
            // The base constructor has already set Prerequisites from the given list, so adding
            // here extends that list.
            this.Prerequisites.Add(PrerequisiteFactory.Get<DotNet40FullPrereq>());

            _rdwebPreReq = rdwebPreReq;
            this.Prerequisites.Add(_rdwebPreReq);
        }

        protected override List<WebAppRegistrationInfo> WebAppRegistrations
        {
            get
            {
                // A new list is built on every read, so the web root and account values are taken
                // from the prerequisite when post-install tasks are created, not when the
                // component is constructed.
                return new List<WebAppRegistrationInfo>()
                {
                    new WebAppRegistrationInfo(
                        _rdwebPreReq.WebRoot,
                        Pipeline.Integrated,
                        AssetServer.VirtualPathProvider,
                        _rdwebPreReq.AppPoolAccountSid,
                        _rdwebPreReq.AppPoolAccountName,
                        false,
                        false)
                };
            }
        }

        public override string RegistryKey
        {
            // The base class passes this fixed name to the task factory along with the title.
            get { return "RemoteDesktopWebAccess"; }
        }
    }
}
