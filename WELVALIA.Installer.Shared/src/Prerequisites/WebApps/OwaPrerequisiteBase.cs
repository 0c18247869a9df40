/*
 * Decides whether Exchange's OWA and ECP web components are present on this 64-bit machine.
 * ExecuteInternal calls DetectExchange, which stores the install root and version from the
 * registry; the four root properties are built on that stored root, and RootExists tests each for
 * a folder holding web.config. If none exists the check fails. Otherwise the found roots, adjusted
 * for what the detected version offers, pick a warning text in GenerateWarningStringOrNull, and a
 * complete set gives Success. InstallRoot, Version and the app pool account properties throw
 * unless the outcome is Success, Warning or Info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using WELVALIA.Installer.Shared.Components;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using Microsoft.Win32;
using NLog;
using ExchangeVersion = WELVALIA.Installer.Shared.Components.ExchangeWebComponent.Version;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public abstract class OwaPrerequisiteBase : WebAppPrerequisiteBase
    {
        /// <summary>
        /// Also passed to the base constructor; kept here because AppPoolAccountSid needs it to
        /// build the computer account object.
        /// </summary>
        private readonly DomainHelper _domainHelper;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected OwaPrerequisiteBase(DomainHelper domainHelper, IntegrationMode integrationMode) : base(domainHelper, integrationMode)
        {
            _domainHelper = domainHelper;
        }

        public override string Title => "Exchange installation";

        protected override ResultWrapper ExecuteInternal()
        {
            if (!OsBitness.Is64BitOs)
            {
                return Failure("Exchange is not compatible with 32-bit processors.");
            }

            // DetectExchange fills _installRoot and _version as a side effect, so it must run
            // before the folder check below and before any root property is read.
            if (!DetectExchange())
            {
                return Failure("Exchange with Client Access role is not installed.");
            }

            // A registry path pointing to a missing folder is logged as a warning and reported
            // with the same failure text as no registry entry.
            if (!Directory.Exists(_installRoot))
            {
                Logger.Warn("Exchange should be installed, but folder '{0}' does not exist.", _installRoot);
                return Failure("Exchange with Client Access role is not installed.");
            }

            // Back end roots live under ClientAccess and front end roots under FrontEnd\HttpProxy;
            // each counts only when its folder and its web.config both exist.
            bool owaB = RootExists(OwaRoot);
            bool ecpB = RootExists(EcpRoot);
            bool owaF = RootExists(OwaFrontEndRoot);
            bool ecpF = RootExists(EcpFrontEndRoot);

            // Without front or back end installation is illegal
            if (!owaB && !ecpB && !owaF && !ecpF)
            {
                return Failure("No Exchange component is installed.");
            }

            // A component the detected version does not offer is treated as present, so it never
            // causes a warning; the OWA back end gets no such adjustment. For example, with
            // HasControlPanel false and HasFrontEnd true, finding only the OWA back and front ends
            // gives true, true, true, true and thus Success.
            bool owaBWarn = owaB;
            bool ecpBWarn = ecpB || !_version.HasControlPanel;
            bool owaFWarn = owaF || !_version.HasFrontEnd;
            bool ecpFWarn = ecpF || !_version.HasControlPanel || !_version.HasFrontEnd;

            // Null means every component counted as present or not expected.
            string warningMessage = GenerateWarningStringOrNull(owaBWarn, ecpBWarn, owaFWarn, ecpFWarn);
            if (warningMessage != null)
            {
                Logger.Info("Exchange prereq warning string: {0}", warningMessage);
                return Warning(warningMessage);
            }

            return Success;
        }

        /// <summary>
        /// Maps the sixteen combinations of the four flags to a message, where each flag means
        /// found or not expected. A component missing on both ends gets the "not found - no
        /// support" text, one missing on a single end gets the back end or front end text, and when
        /// OWA and ECP miss the same end the Exchange-wide variant is used. Two messages are joined
        /// with a single space. Example: owaB and ecpB true, owaF and ecpF false gives the Exchange
        /// front end message.
        /// </summary>
        private string GenerateWarningStringOrNull(bool owaB, bool ecpB, bool owaF, bool ecpF)
        {
            string exch = "Exchange";
            string owa = "OWA";
            string ecp = "ECP";

            // Each template uses {0} twice, so string.Format fills both places with the same name,
            // e.g. "ECP was not found - no ECP support will be installed."
            const string unsupportedComponent = "{0} was not found - no {0} support will be installed.";
            const string backEndMissing = "{0} back end was not found. To get 2FA functionality for {0}, make sure to also install this component to the computer with {0} back end.";
            const string frontEndMissing = "{0} front end was not found. To utilize full functionality, make sure to also install this component to the computer with {0} front end.";

            string unsupportedExch = string.Format(unsupportedComponent, exch);
            string unsupportedOwa = string.Format(unsupportedComponent, owa);
            string unsupportedEcp = string.Format(unsupportedComponent, ecp);

            string backEndMissingExch = string.Format(backEndMissing, exch);
            string backEndMissingOwa = string.Format(backEndMissing, owa);
            string backEndMissingEcp = string.Format(backEndMissing, ecp);

            string frontEndMissingExch = string.Format(frontEndMissing, exch);
            string frontEndMissingOwa = string.Format(frontEndMissing, owa);
            string frontEndMissingEcp = string.Format(frontEndMissing, ecp);

            // Possible permutations when front or back end is missing:

            // owaB ecpB owaF ecpF
            //  -    -    -    x   ->  OWA, ECPB
            if (!owaB && !ecpB && !owaF && ecpF)
            {
                return string.Join(" ", unsupportedOwa, backEndMissingEcp);
            }
            // owaB ecpB owaF ecpF
            //  -    -    -    -   ->  exch
            else if (!owaB && !ecpB && !owaF && !ecpF)
            {
                return unsupportedExch;
            }
            // owaB ecpB owaF ecpF
            //  -    -    x    x   ->  exchB
            else if (!owaB && !ecpB && owaF && ecpF)
            {
                return backEndMissingExch;
            }
            // owaB ecpB owaF ecpF
            //  -    -    x    -   ->  ECP, OWAB
            else if (!owaB && !ecpB && owaF && !ecpF)
            {
                return string.Join(" ", unsupportedEcp, backEndMissingOwa);
            }
            // owaB ecpB owaF ecpF
            //  -    x    -    x   ->  OWA
            else if (!owaB && ecpB && !owaF && ecpF)
            {
                return unsupportedOwa;
            }
            // owaB ecpB owaF ecpF
            //  -    x    -    -   ->  OWA, ECPF
            else if (!owaB && ecpB && !owaF && !ecpF)
            {
                return string.Join(" ", unsupportedOwa, frontEndMissingEcp);
            }
            // owaB ecpB owaF ecpF
            //  -    x    x    x   ->  OWAB
            else if (!owaB && ecpB && owaF && ecpF)
            {
                return backEndMissingOwa;
            }
            // owaB ecpB owaF ecpF
            //  -    x    x    -   ->  OWAB, ECPF
            else if (!owaB && ecpB && owaF && !ecpF)
            {
                return string.Join(" ", backEndMissingOwa, frontEndMissingEcp);
            }
            // owaB ecpB owaF ecpF
            //  x    -    -    x   ->  ECPB, OWAF
            else if (owaB && !ecpB && !owaF && ecpF)
            {
                return string.Join(" ", backEndMissingEcp, frontEndMissingOwa);
            }
            // owaB ecpB owaF ecpF
            //  x    -    -    -   ->  ECP, OWAF
            else if (owaB && !ecpB && !owaF && !ecpF)
            {
                return string.Join(" ", unsupportedEcp, frontEndMissingOwa);
            }
            // owaB ecpB owaF ecpF
            //  x    -    x    x   ->  ECPB
            else if (owaB && !ecpB && owaF && ecpF)
            {
                return string.Join(" ", backEndMissingEcp);
            }
            // owaB ecpB owaF ecpF
            //  x    -    x    -   ->  ECP
            else if (owaB && !ecpB && owaF && !ecpF)
            {
                return unsupportedEcp;
            }
            // owaB ecpB owaF ecpF
            //  x    x    -    x   ->  OWAF
            else if (owaB && ecpB && !owaF && ecpF)
            {
                return frontEndMissingOwa;
            }
            // owaB ecpB owaF ecpF
            //  x    x    -    -   ->  exchF
            else if (owaB && ecpB && !owaF && !ecpF)
            {
                return frontEndMissingExch;
            }
            // owaB ecpB owaF ecpF
            //  x    x    x    x   ->  null
            else if (owaB && ecpB && owaF && ecpF)
            {
                return null;
            }
            // owaB ecpB owaF ecpF
            //  x    x    x    -   ->  ECPF
            else if (owaB && ecpB && owaF && !ecpF)
            {
                return frontEndMissingEcp;
            }

            return "Unable to determine Exchange installation details.";
        }

        public string OwaRoot
        {
            // Path.Combine throws ArgumentNullException while _installRoot is still null, so these
            // roots are usable only after DetectExchange found an install path.
            get { return Path.Combine(_installRoot, @"ClientAccess\Owa"); }
        }

        public string EcpRoot
        {
            get { return Path.Combine(_installRoot, @"ClientAccess\ecp"); }
        }

        public string OwaFrontEndRoot
        {
            get { return Path.Combine(_installRoot, @"FrontEnd\HttpProxy\owa"); }
        }

        public string EcpFrontEndRoot
        {
            get { return Path.Combine(_installRoot, @"FrontEnd\HttpProxy\ecp"); }
        }

        /// <summary>
        /// A root counts only when the folder exists and contains web.config; each missing part is
        /// logged at debug level with the root path.
        /// </summary>
        public static bool RootExists(string root)
        {
            if (!Directory.Exists(root))
            {
                Logger.Debug("Root does not exist (directory): {0}", root);
                return false;
            }

            if (!File.Exists(Path.Combine(root, "web.config")))
            {
                Logger.Debug("Root does not exist (web.config file): {0}", root);
                return false;
            }

            Logger.Debug("Root exists: {0}", root);
            return true;
        }

        /// <summary>
        /// The list holds one version; the first entry whose registry key has a non-empty
        /// MsiInstallPath wins and stops the loop. If none matches, both fields keep their previous
        /// values and the method returns false.
        /// </summary>
        private bool DetectExchange()
        {
            var versionsToCheck = new List<ExchangeVersion>
            {
                ExchangeVersion.Exchange2013AndNewer
            };

            foreach (ExchangeVersion version in versionsToCheck)
            {
                string installPath = RegistryWrapper.GetValue(RegistryView.Registry64, RegistryHive.LocalMachine, version.RegistryKey, "MsiInstallPath");
                if (!string.IsNullOrEmpty(installPath))
                {
                    Logger.Trace("Found Exchange installation at '{0}'.", installPath);
                    _installRoot = installPath;
                    _version = version;
                    return true;
                }
            }

            return false;
        }

        private string _installRoot;

        /// <summary>
        /// Returns the value DetectExchange stored; no registry lookup happens here.
        /// </summary>
        public string InstallRoot
        {
            get
            {
                // Like Version and the account properties, this accepts Success, Warning and Info.
                if (Outcome != TaskOutcome.Success && Outcome != TaskOutcome.Warning && Outcome != TaskOutcome.Info)
                {
                    throw new InvalidOperationException("The WebRoot cannot be determined if the evaluation outcome was not successful.");
                }

                return _installRoot;
            }
        }

        private ExchangeVersion _version;

        /// <summary>
        /// Exposes the version DetectExchange matched, whose HasControlPanel and HasFrontEnd flags
        /// shaped the warning decision.
        /// </summary>
        public ExchangeVersion Version
        {
            get
            {
                if (Outcome != TaskOutcome.Success && Outcome != TaskOutcome.Warning && Outcome != TaskOutcome.Info)
                {
                    throw new InvalidOperationException("The Exchange version cannot be determined if the evaluation outcome was not successful.");
                }

                return _version;
            }
        }
        
        /// <summary>
        /// Built fresh on every read: the machine name is normalized, wrapped in an
        /// AlrilixAdComputerAccount together with the stored DomainHelper, and that object's Sid is
        /// returned; no IIS pool setting is consulted.
        /// </summary>
        public override SecurityIdentifier AppPoolAccountSid
        {
            get
            {
                if (Outcome != TaskOutcome.Success && Outcome != TaskOutcome.Warning && Outcome != TaskOutcome.Info)
                {
                    throw new InvalidOperationException("The App Pool Account Sid cannot be determined if the evaluation outcome was not successful.");
                }
                
                string machineName = DomainHelper.NormalizeComputerName(Environment.MachineName);
                var adAccount = new AlrilixAdComputerAccount(_domainHelper, machineName);

                return adAccount.Sid;
            }
        }
        
        /// <summary>
        /// Apart from the outcome check it uses no stored state: it translates the well-known
        /// LocalSystem SID to a name, passing the literal NT AUTHORITY\SYSTEM as the second
        /// argument.
        /// </summary>
        public override string AppPoolAccountName
        {
            get
            {
                if (Outcome != TaskOutcome.Success && Outcome != TaskOutcome.Warning && Outcome != TaskOutcome.Info)
                {
                    throw new InvalidOperationException("The App Pool Account Name cannot be determined if the evaluation outcome was not successful.");
                }

                return SidHelper.TranslateSidToName(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), @"NT AUTHORITY\SYSTEM");
            }
        }
    }
}
