/*
 * Checks that Dynamics CRM is installed on a 64-bit machine by reading its web site path and
 * server version from the 64-bit registry view. It then hands the existing web root to
 * CheckProcessModel, whose result becomes the outcome. ExecuteInternal records the web root and
 * the 2016-or-later flag for later callers. WebRoot returns its value only once the outcome is
 * Success, Warning or Info.
 */
using System;
using System.IO;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using Microsoft.Win32;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public abstract class DynamicsPrereqBase : WebAppPrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected DynamicsPrereqBase(DomainHelper domainHelper, IntegrationMode integrationMode) : base(domainHelper, integrationMode)
        {
        }

        public override string Title => "Dynamics CRM";

        protected override ResultWrapper ExecuteInternal()
        {
            if (!OsBitness.Is64BitOs)
            {
                return Failure("Dynamics CRM is not compatible with 32-bit processors.");
            }

            // The registry value names the CRM web site folder; a null or empty value counts as
            // not installed.
            string webRoot = GetDynamicsWebRoot();
            if (string.IsNullOrEmpty(webRoot))
            {
                return Failure("Dynamics CRM not installed.");
            }

            if (!Directory.Exists(webRoot))
            {
                // A registry entry that points to a missing folder is logged as a warning but
                // reported with the same text as no entry at all.
                Logger.Warn("Dynamics CRM should be installed, but folder '{0}' does not exist.", webRoot);
                return Failure("Dynamics CRM not installed.");
            }

            uint? dynamicsVersion = TryGetDynamicsVersion();
            Logger.Trace("Dynamics CRM version: {0}", dynamicsVersion);

            _is2016OrLater = dynamicsVersion >= 8;
            // Both fields are set only after the folder checks pass and before CheckProcessModel
            // runs, so a Failure from it still leaves them set, though WebRoot then refuses to
            // return the root.
            _webRoot = webRoot;

            return CheckProcessModel(_webRoot);
        }

        private static string GetDynamicsWebRoot()
        {
            return RegistryWrapper.GetValue(RegistryView.Registry64, RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\MSCRM", "WebSitePath");
        }

        private static uint? TryGetDynamicsVersion()
        {
            string version = RegistryWrapper.GetValue(RegistryView.Registry64, RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\MSCRM", "CRM_Server_Version");
            if (version != null)
            {
                // Only the text before the first dot is parsed, e.g. "9.0.2.3034" gives 9.
                string majorVersion = version.Split('.')[0];
                if (uint.TryParse(majorVersion, out uint result))
                {
                    return result;
                }
            }

            return null;
        }

        private string _webRoot;

        public string WebRoot
        {
            get 
            {
                if (Outcome == TaskOutcome.Success || Outcome == TaskOutcome.Warning || Outcome == TaskOutcome.Info)
                {
                    return _webRoot;
                }
                
                throw new InvalidOperationException($"The {nameof(WebRoot)} cannot be determined if the evaluation outcome was not successful.");
            }
        }

        private bool _is2016OrLater;
        
        /// <summary>
        /// Not guarded by Outcome: it reads false until ExecuteInternal has reached the assignment.
        /// </summary>
        public bool Is2016OrLater => _is2016OrLater;
    }
}
