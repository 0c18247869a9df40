/*
 * Checks that Dynamics CRM is installed on a 64-bit system, and records its web root and whether
 * its major version is 8 or above. Both values come from the MSCRM key in the 64-bit view of the
 * local machine registry. The check fails when the OS is 32-bit, when the web site path is missing
 * or empty, or when that folder does not exist. Otherwise the base class's process-model check on
 * the web root decides the outcome.
 */
using System;
using System.IO;

using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;

using Microsoft.Win32;

using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps {

    public class DynamicsPrereq : WebAppPrerequisiteBase {

        private string _webRoot;
        private bool _is2016OrLater;

        public DynamicsPrereq(DomainHelper domainHelper)
            : base(domainHelper) { }

        public override string Title { get { return "Dynamics CRM"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal() {
            if(!OsBitness.Is64BitOs) {
                return Failure("Dynamics CRM is not compatible with 32-bit processors.");
            }

            var dynamicsWebRoot = GetDynamicsWebRoot();
            if (String.IsNullOrEmpty(dynamicsWebRoot)) {
                return Failure("Dynamics CRM not installed.");
            }

            if (!Directory.Exists(dynamicsWebRoot)) {
                // not sure if this can ever happen
                // because Dynamics installer always creates this folder
                Logger.Warn($"Dynamics CRM should be installed, but folder '{dynamicsWebRoot}' does not exist.");
                return Failure("Dynamics CRM not installed.");
            }

            var dynamicsVersion = TryGetDynamicsVersion();
            Logger.Trace("Dynamics CRM version: {0}", dynamicsVersion);
            // dynamics 8.0.xxx = dynamics 2016
            _is2016OrLater = dynamicsVersion >= 8;

            _webRoot = dynamicsWebRoot;

            return CheckProcessModel(_webRoot);
        }

        private static string GetDynamicsWebRoot() {
            return RegistryWrapper.GetValue(RegistryView.Registry64, RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\MSCRM", "WebSitePath");
        }

        private static uint? TryGetDynamicsVersion() {
            var dynamicsVersion = RegistryWrapper.GetValue(RegistryView.Registry64, RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\MSCRM", "CRM_Server_Version");
            if (dynamicsVersion != null) {
                var versionParts = dynamicsVersion.Split('.');
                uint majorVersion;
                // Only the part before the first dot is parsed. A value such as ".5" has an empty
                // first part, so TryParse fails and null is returned.
                if (versionParts.Length > 0 && uint.TryParse(versionParts[0], out majorVersion)) {
                    return majorVersion;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the web root folder if and only if this evaluation completed successfully or with a warning. Otherwise
        /// an InvalidOperationException is thrown.
        /// </summary>
        public string WebRoot {
            get {
                if (Outcome != TaskOutcome.Success && Outcome != TaskOutcome.Warning) {
                    throw new InvalidOperationException("The WebRoot cannot be determined if the evaluation outcome was not successful.");
                }
                return _webRoot;
            }
        }

        public bool Is2016OrLater {
            // Unlike WebRoot, this property has no outcome guard. It stays false until a run
            // reaches the version check.
            get { return _is2016OrLater; }
        }

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
