/*
 * Describes the SharePoint web app component. It appends the SharePoint prerequisite to the lists
 * it is given and, when tasks are requested, maps each web app model held by that prerequisite to
 * an IIS registration. Models are handled one at a time: "_trust" claims-auth roots are skipped,
 * and any exception while resolving the pool is logged and turned into null, so one failing site
 * does not stop the others. The integration mode decides whether the app pool SID is looked up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.PostApply;
using static WELVALIA.Installer.Shared.PostApply.ConfigureIisFilterTask;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.Components
{
    public class SharePointWebComponent : WebAppComponentBase
    {
        /// <summary>
        /// Source of WebAppModels; read each time WebAppRegistrations is evaluated, not at
        /// construction.
        /// </summary>
        private readonly SharePointPrereq _prereq;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read only to choose between a resolved SID and null.
        /// </summary>
        private readonly IntegrationMode _integrationMode;

        public SharePointWebComponent(IntegrationMode integrationMode, WELVALIA.Installer.Shared.PostApply.WebAppTaskFactory taskFactory, SharePointPrereq basePrereq,
            IList<ITask> prerequisites, IList<ITask> uninstallPrerequisites)
            : base(taskFactory, InstallableComponentTitles.Sharepoint.GetStringValue(),
                prerequisites, uninstallPrerequisites)
        {
            this._integrationMode = integrationMode;

            _prereq = basePrereq;
            this.Prerequisites.Add(_prereq);
        }

        public override string RegistryKey
        {
            // Registry key name handed to the post-install tasks for SharePoint.
            get { return "SharePoint"; }
        }

        /// <summary>
        /// One registration per SharePoint web app; web apps that are skipped or fail return null
        /// and are dropped, so the list may be empty.
        /// </summary>
        protected override List<WebAppRegistrationInfo> WebAppRegistrations
        {
            get
            {
                // For example, three models where one is a "_trust" root and one throws yield a
                // list with a single registration.
                return _prereq.WebAppModels
                    .Select(ConstructWebAppRegistrationInfo)
                    .Where(registrationInfo => registrationInfo != null)
                    .ToList();
            }
        }

        private WebAppRegistrationInfo ConstructWebAppRegistrationInfo(WebAppModel webAppModel)
        {
            try
            {
                // Web roots whose last path segment is exactly "_trust" (case-sensitive) are
                // claims-auth sites and are never registered.
                if (string.Equals(Path.GetFileName(webAppModel.WebRoot), "_trust"))
                {
                    Logger.Trace("Skipping web app (is claims based auth web app): {0}",
                        webAppModel.WebRoot);
                    return null;
                }

                // One DomainHelper serves both the SID lookup and the name lookup for this model.
                var domainHelper = new DomainHelper();

                SecurityIdentifier appPoolSid;
                // The app pool SID is resolved only in directory mode; standalone registrations
                // carry a null SID but still carry the pool name.
                if (_integrationMode == IntegrationMode.ActiveDirectory)
                {
                    appPoolSid = IisHelper.GetSidForApplicationPool(webAppModel.Pool, domainHelper);
                }
                else
                {
                    appPoolSid = null;
                }

                string appPoolName = IisHelper.GetNameForApplicationPool(webAppModel.Pool, domainHelper);

                // Uses AssetServer.HttpHandler, where the Remote Desktop Web and Remote Web Access
                // registrations use VirtualPathProvider.
                return new WebAppRegistrationInfo(webAppModel.WebRoot, Pipeline.Integrated,
                    AssetServer.HttpHandler, appPoolSid, appPoolName, false, false);
            }
            catch (Exception exc)
            {
                // Catches every exception type, including lookup failures from IisHelper, and
                // returns null so that the Where filter drops this site.
                Logger.Error(exc, "Unable to construct registration info for SharePoint website at path: {0}", webAppModel.WebRoot);
                return null;
            }
        }
    }
}
