/*
 * Describes the Dynamics web component as one web app registration drawn from a Dynamics
 * prerequisite check. The constructor adds that check to the install prerequisites. The
 * registration property reads the check's web root, version flag and app pool account every time
 * it is read.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.PostApply;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Installer.Shared.Components
{
    public class DynamicsWebComponent : WebAppComponentBase
    {
        private readonly DynamicsPrereqBase _prereq;

        public DynamicsWebComponent(WebAppTaskFactory taskFactory, DynamicsPrereqBase basePrereq, IList<ITask> prerequisites, IList<ITask> uninstallPrerequisites)
            : base(taskFactory, InstallableComponentTitles.Dynamics.GetStringValue(), prerequisites, uninstallPrerequisites)
        {
            _prereq = basePrereq;
            Prerequisites.Add(_prereq);
        }

        protected override List<WebAppRegistrationInfo> WebAppRegistrations
        {
            get
            {
                // A new one-entry list is built on every read from the prerequisite's current
                // property values. Is2016OrLater set to true selects the Integrated IIS pipeline,
                // and false selects Classic.
                return new List<WebAppRegistrationInfo>()
                {
                    new WebAppRegistrationInfo(_prereq.WebRoot,
                        _prereq.Is2016OrLater ? ConfigureIisFilterTask.Pipeline.Integrated : ConfigureIisFilterTask.Pipeline.Classic,
                        ConfigureIisFilterTask.AssetServer.VirtualPathProvider,
                        _prereq.AppPoolAccountSid, _prereq.AppPoolAccountName, false, false)
                };
            }
        }

        public override string RegistryKey
        {
            get { return "DynamicsCRM"; }
        }
    }
}
