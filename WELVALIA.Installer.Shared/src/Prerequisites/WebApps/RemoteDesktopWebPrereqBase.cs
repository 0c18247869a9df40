/*
 * Checks that Remote Desktop Web Access is installed by requiring the RDWeb Pages folder under the
 * Windows directory and, when the registry records a version, that it starts with "6.". The found
 * folder is stored and passed to CheckProcessModel, whose result becomes the outcome.
 */
using System;
using System.IO;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;
using Microsoft.Win32;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public abstract class RemoteDesktopWebPrereqBase : WebAppPrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected RemoteDesktopWebPrereqBase(DomainHelper domainHelper, IntegrationMode integrationMode) : base(domainHelper, integrationMode)
        {
        }

        public override string Title => "Remote Desktop Web Access";

        protected override ResultWrapper ExecuteInternal()
        {
            // A missing version value is not a failure; the folder check below alone decides
            // installation then.
            string rdWebVersion = GetRdWebVersion_orNull();
            if (rdWebVersion == null)
            {
                Logger.Trace("RD web version not found in registry, continuing");
            }
            else
            {
                // A plain prefix match: "6.3.9600" passes while "10.0" fails.
                if (!rdWebVersion.StartsWith("6."))
                {
                    return Failure($"Remote Desktop Web Access version {rdWebVersion} is not supported.");
                }

                Logger.Trace("Found Remote Desktop Web Access version '{0}'.", rdWebVersion);
            }

            // If SystemRoot is unset, the null interpolates as empty and the path becomes
            // "\Web\RDWeb\Pages", relative to the root of the current drive.
            string directory = $@"{Environment.GetEnvironmentVariable("SystemRoot")}\Web\RDWeb\Pages";
            if (!Directory.Exists(directory))
            {
                Logger.Trace("Remote Desktop Web Access folder '{0}' does not exist.", directory);
                return Failure("Remote Desktop Web Access is not installed.");
            }

            // Set only when the folder exists, before CheckProcessModel, so a Failure from it
            // leaves the field set but hidden by the WebRoot guard.
            _webRoot = directory;

            return CheckProcessModel(_webRoot);
        }

        private static string GetRdWebVersion_orNull()
        {
            return RegistryWrapper.GetValue64Or32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Terminal Server Web Access\IsInstalled", "Version");
        }

        private string _webRoot;

        public string WebRoot
        {
            get
            {
                // Unlike the Dynamics check, every outcome besides Unknown and Failure returns the
                // stored root.
                if (Outcome == TaskOutcome.Unknown || Outcome == TaskOutcome.Failure)
                {
                    throw new InvalidOperationException($"The {nameof(WebRoot)} cannot be determined if the evaluation outcome was not successful.");
                }

                return _webRoot;
            }
        }
    }
}
