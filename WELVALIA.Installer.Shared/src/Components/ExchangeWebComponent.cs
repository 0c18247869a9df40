/*
 * Builds the list of Exchange web app registrations from an OWA prerequisite check, with one entry
 * for each IIS application root that actually exists. The prerequisite's Version object decides
 * which roots are considered and which IIS pipeline every entry uses. Each candidate root is
 * probed and logged, and it is added only if it is found. The property does all this on each read,
 * so it repeats the probes each time, and it throws when no root at all is found.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Installer.Shared.PostApply;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;

namespace WELVALIA.Installer.Shared.Components
{
    public class ExchangeWebComponent : WebAppComponentBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly OwaPrerequisiteBase _prereq;

        public ExchangeWebComponent(WebAppTaskFactory taskFactory, OwaPrerequisiteBase basePrereq, IList<ITask> prerequisites, IList<ITask> uninstallPrerequisites)
            : base(taskFactory, InstallableComponentTitles.Exchange.GetStringValue(), prerequisites, uninstallPrerequisites)
        {
            _prereq = basePrereq;
            Prerequisites.Add(_prereq);
        }

        public override string RegistryKey
        {
            get { return "Exchange"; }
        }

        protected override List<WebAppRegistrationInfo> WebAppRegistrations
        {
            get
            {
                // The version's flags gate the optional roots. The OWA back end is always probed,
                // the ECP back end needs HasControlPanel, the OWA front end needs HasFrontEnd, and
                // the ECP front end needs both flags. With Exchange2013AndNewer all four roots are
                // probed, giving up to four entries.
                Version v = _prereq.Version;
                List<WebAppRegistrationInfo> infos = new List<WebAppRegistrationInfo>();
                
                // OWA Back End
                bool owaBackEndFound = OwaPrerequisiteBase.RootExists(_prereq.OwaRoot);
                Logger.Info("OWA back end found: {0}", owaBackEndFound);
                if (owaBackEndFound)
                {
                    // Every entry shares the prerequisite's app pool account SID and name, the
                    // version's pipeline, and the virtual path provider asset server. Only the
                    // root differs between entries.
                    infos.Add(new WebAppRegistrationInfo(_prereq.OwaRoot, v.Pipeline, ConfigureIisFilterTask.AssetServer.VirtualPathProvider, _prereq.AppPoolAccountSid, _prereq.AppPoolAccountName, false, false));
                }
                
                // ECP Back End
                if (v.HasControlPanel)
                {
                    bool ecpBackEndFound = OwaPrerequisiteBase.RootExists(_prereq.EcpRoot);
                    Logger.Info("ECP back end found: {0}", ecpBackEndFound);
                    if (ecpBackEndFound)
                    {
                        infos.Add(new WebAppRegistrationInfo(_prereq.EcpRoot, v.Pipeline, ConfigureIisFilterTask.AssetServer.VirtualPathProvider, _prereq.AppPoolAccountSid, _prereq.AppPoolAccountName, false, false));
                    }
                }

                // OWA Front End
                if (v.HasFrontEnd)
                {
                    bool owaFrontEndFound = OwaPrerequisiteBase.RootExists(_prereq.OwaFrontEndRoot);
                    Logger.Info("OWA front end found: {0}", owaFrontEndFound);
                    if (owaFrontEndFound)
                    {
                        infos.Add(new WebAppRegistrationInfo(_prereq.OwaFrontEndRoot, v.Pipeline, ConfigureIisFilterTask.AssetServer.VirtualPathProvider, _prereq.AppPoolAccountSid, _prereq.AppPoolAccountName, false, false));
                    }
                }

                // ECP Front End
                if (v.HasFrontEnd && v.HasControlPanel)
                {
                    bool ecpFrontEndFound = OwaPrerequisiteBase.RootExists(_prereq.EcpFrontEndRoot);
                    Logger.Info("ECP front end found: {0}", ecpFrontEndFound);
                    if (ecpFrontEndFound)
                    {
                        infos.Add(new WebAppRegistrationInfo(_prereq.EcpFrontEndRoot, v.Pipeline, ConfigureIisFilterTask.AssetServer.VirtualPathProvider, _prereq.AppPoolAccountSid, _prereq.AppPoolAccountName, false, false));
                    }
                }

                // Make sure we found something
                if (infos.Count == 0)
                {
                    // An empty list would give the post-install factory nothing to loop over, so
                    // the failure is raised here. Any code reading this property must expect this
                    // exception whenever none of the probed roots exists.
                    throw new Exception("No Exchange component found");
                }

                return infos;
            }
        }

        /// <summary>
        /// Describes an Exchange release: the registry key holding its setup data, whether it has a
        /// control panel and a front end, and which IIS pipeline it runs under. The constructor is
        /// private, so the static field below is the only instance this class creates.
        /// </summary>
        public class Version
        {
            public string RegistryKey { get; private set; }
            public bool HasControlPanel { get; private set; }
            public ConfigureIisFilterTask.Pipeline Pipeline { get; private set; }
            public bool HasFrontEnd { get; private set; }

            public static Version Exchange2013AndNewer = new Version(@"SOFTWARE\Microsoft\ExchangeServer\v15\Setup", true, ConfigureIisFilterTask.Pipeline.Integrated, true);

            private Version(string registryKey, bool hasControlPanel, ConfigureIisFilterTask.Pipeline pipeline, bool hasFrontEnd)
            {
                RegistryKey = registryKey;
                HasControlPanel = hasControlPanel;
                Pipeline = pipeline;
                HasFrontEnd = hasFrontEnd;
            }
        }
    }
}
