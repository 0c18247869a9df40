/*
 * Supplies the post-install task factories for web apps and ADFS in two forms: a directory-joined
 * one whose factories get a DomainHelper, and a standalone one that uses the base factories.
 * InstallableComponentFactory picks one by integration mode and passes its WebApp or ADFS factory
 * to each web app or ADFS component it builds.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.PostApply;
using static WELVALIA.Installer.Shared.PostApply.ConfigureIisFilterTask;
using WELVALIA.Installer.Shared.Tasks;
using Microsoft.Win32;
using NLog;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Installer.Shared.Prerequisites;
using System.DirectoryServices;
using TaskList = System.Collections.Generic.List<WELVALIA.Installer.Shared.Tasks.ITask>;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Components
{
    /// <summary>
    /// Directory-joined task factory; each property read builds a new factory around a fresh
    /// DomainHelper, so nothing is cached between reads.
    /// </summary>
    internal class ADTaskFactory : ITaskFactory
    {
        public WELVALIA.Installer.Shared.PostApply.WebAppTaskFactory WebApp
        {
            get
            {
                // A new DomainHelper is made on each read, so components built from separate reads
                // never share one.
                return new WELVALIA.Installer.Shared.PostApply.ADWebAppTaskFactory(new WELVALIA.Utilities.Network.DomainHelper());
            }
        }

        public WELVALIA.Installer.Shared.PostApply.ADFSTaskFactory ADFS
        {
            get
            {
                // Same pattern as WebApp: each read returns a new ADFS task factory with its own
                // DomainHelper.
                return new WELVALIA.Installer.Shared.PostApply.ADADFSTaskFactory(new WELVALIA.Utilities.Network.DomainHelper());
            }
        }
    }

    /// <summary>
    /// Standalone counterpart: returns the base factories, which take no DomainHelper.
    /// </summary>
    internal class NonADTaskFactory : ITaskFactory
    {
        public WELVALIA.Installer.Shared.PostApply.WebAppTaskFactory WebApp
        {
            get
            {
                // Base web app task factory with no DomainHelper; a new instance on each read.
                return new WELVALIA.Installer.Shared.PostApply.WebAppTaskFactory();
            }
        }

        public WELVALIA.Installer.Shared.PostApply.ADFSTaskFactory ADFS
        {
            get
            {
                // Base ADFS task factory with no DomainHelper; a new instance on each read.
                return new WELVALIA.Installer.Shared.PostApply.ADFSTaskFactory();
            }
        }
    }
}
