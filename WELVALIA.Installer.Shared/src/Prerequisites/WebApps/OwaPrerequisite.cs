/*
 * Checks for an Exchange server with Client Access pieces before OWA and ECP support is installed.
 * ExecuteInternal first requires a 64-bit OS. DetectExchange then reads each known version's
 * MsiInstallPath from the registry and keeps the first hit as the install root and version. Next
 * the four back-end and front-end web roots are tested, each counting as present only if its
 * folder holds a web.config. Roles the detected version does not have are excused, and any role
 * still missing becomes a warning text. InstallRoot, Version and AppPoolAccountSid use state set
 * by that run and throw unless it ended in Success or Warning.
 */
using WELVALIA.Installer.Shared.Components;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class OwaPrerequisite : WebAppPrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only DetectExchange sets _installRoot and _version, so both stay unset until
        /// ExecuteInternal gets past that step.
        /// </summary>
        private string _installRoot;

        private ExchangeWebComponent.Version _version;

        /// <summary>
        /// Kept so AppPoolAccountSid can pass it to the SID lookup; it is also handed to the base
        /// constructor.
        /// </summary>
        readonly DomainHelper _domainHelper;

        public OwaPrerequisite(DomainHelper domainHelper) : base(domainHelper)
        {
            _domainHelper = domainHelper;
        }

        public override string Title { get { return "Exchange installation"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // Checked before the registry probe, so a 32-bit OS fails with its own message.
            if (!OsBitness.Is64BitOs)
                return Failure("Exchange is not compatible with 32-bit processors.");

            if(!DetectExchange())
                return Failure("Exchange with Client Access role is not installed.");

            // The registry path counts only if its folder exists. Otherwise the result is the same
            // failure as a missing install, and only the log tells the two apart.
            if(!Directory.Exists(_installRoot))
            {
                Logger.Warn("Exchange should be installed, but folder '{0}' does not exist.", _installRoot);
                return Failure("Exchange with Client Access role is not installed.");
            }

            var owaBackEnd = RootExists(OwaRoot);
            var ecpBackEnd = RootExists(EcpRoot);
            var owaFrontEnd = RootExists(OwaFrontEndRoot);
            var ecpFrontEnd = RootExists(EcpFrontEndRoot);
            // Failure only when none of the four roots exist; any one of them is enough to
            // continue.
            if (!(owaBackEnd || ecpBackEnd || owaFrontEnd || ecpFrontEnd))
                return Failure("No Exchange component is installed.");
            
            // A role the detected version never has is treated as present, so it raises no
            // warning. Example: with HasFrontEnd false, both front-end flags become true, so only
            // the back-end roots decide the message. The OWA back end is never excused.
            var shouldOwaBackEnd = owaBackEnd;
            var shouldEcpBackEnd = ecpBackEnd || !_version.HasControlPanel;
            var shouldOwaFrontEnd = owaFrontEnd || !_version.HasFrontEnd;
            var shouldEcpFrontEnd = ecpFrontEnd || !_version.HasControlPanel || !_version.HasFrontEnd;

            // A non-null text makes the result Warning rather than Failure, so the gated accessors
            // below still return values.
            var result = GenerateWarningStringOrNull(shouldOwaBackEnd, shouldEcpBackEnd, shouldOwaFrontEnd, shouldEcpFrontEnd);
            if (result != null)
            {
                Logger.Info("Exchange prereq warning string: {0}", result);
                return Warning(result);
            }
            
            return Success;
        }

        /// <summary>
        /// Each combination of the four flags has its own branch, tested in order; the first match
        /// returns. Example: owaB and ecpB true with owaF and ecpF false returns only the Exchange
        /// front-end hint. Example: owaB and owaF true with both ECP flags false returns only the
        /// ECP not-found text. When OWA and ECP share the same gap on one side, the hint is merged
        /// under the Exchange name. All four true returns null, which ExecuteInternal treats as
        /// success.
        /// </summary>
        private string GenerateWarningStringOrNull(bool owaB, bool ecpB, bool owaF, bool ecpF)
        {
            var exchange = "Exchange";
            var owa = "OWA";
            var ecp = "ECP";
            var notInstalled = "{0} was not found - no {0} support will be installed.";
            var noBackEnd = "{0} back end was not found. To get 2FA functionality for {0}, make sure to also install this component to the computer with {0} back end.";
            var noFrontEnd = "{0} front end was not found. To utilize full functionality, make sure to also install this component to the computer with {0} front end.";
            var exchangeNotInstalled = String.Format(notInstalled, exchange);
            var owaNotInstalled = String.Format(notInstalled, owa);
            var ecpNotInstalled = String.Format(notInstalled, ecp);
            var exchangeNoBackEnd = String.Format(noBackEnd, exchange);
            var owaNoBackEnd = String.Format(noBackEnd, owa);
            var ecpNoBackEnd = String.Format(noBackEnd, ecp);
            var exchangeNoFrontEnd = String.Format(noFrontEnd, exchange);
            var owaNoFrontEnd = String.Format(noFrontEnd, owa);
            var ecpNoFrontEnd = String.Format(noFrontEnd, ecp);

            if(!owaB && !ecpB && !owaF &&  ecpF) return string.Join(" ", owaNotInstalled, ecpNoFrontEnd);
            if(!owaB && !ecpB && !owaF && !ecpF) return exchangeNotInstalled;
            if(!owaB && !ecpB &&  owaF &&  ecpF) return exchangeNoBackEnd;
            if(!owaB && !ecpB &&  owaF && !ecpF) return string.Join(" ", ecpNotInstalled, owaNoBackEnd);
            if(!owaB &&  ecpB && !owaF &&  ecpF) return owaNotInstalled;
            if(!owaB &&  ecpB && !owaF && !ecpF) return string.Join(" ", owaNotInstalled, ecpNoFrontEnd);
            if(!owaB &&  ecpB &&  owaF &&  ecpF) return owaNoBackEnd;
            if(!owaB &&  ecpB &&  owaF && !ecpF) return string.Join(" ", owaNoBackEnd, ecpNoFrontEnd);
            if( owaB && !ecpB && !owaF &&  ecpF) return string.Join(" ", ecpNoBackEnd, owaNoFrontEnd);
            if( owaB && !ecpB && !owaF && !ecpF) return string.Join(" ", ecpNotInstalled, owaNoFrontEnd);
            if( owaB && !ecpB &&  owaF &&  ecpF) return string.Join(" ", ecpNoBackEnd);
            if( owaB && !ecpB &&  owaF && !ecpF) return ecpNotInstalled;
            if( owaB &&  ecpB && !owaF &&  ecpF) return owaNoFrontEnd;
            if( owaB &&  ecpB && !owaF && !ecpF) return exchangeNoFrontEnd;
            if( owaB &&  ecpB &&  owaF &&  ecpF) return null; //All is installed

            if(owaB && ecpB && owaF && !ecpF) return ecpNoFrontEnd;

            return "Unable to determine Exchange installation details.";
        }

        /// <summary>
        /// The four roots are fixed subpaths under the registry install root. Read them only after
        /// detection: while _installRoot is null, Path.Combine throws ArgumentNullException.
        /// </summary>
        public string OwaRoot
        {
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
        /// A root counts as installed only when its folder exists and contains web.config. A folder
        /// without that file is treated like a missing one, and the reason is logged at debug
        /// level.
        /// </summary>
        public static bool RootExists(string root)
        {
            if (!Directory.Exists(root))
            {
                Logger.Debug("Root does not exist (directory): {0}", root);
                return false;
            }
            if (!File.Exists(Path.Combine(root, @"web.config")))
            {
                Logger.Debug("Root does not exist (web.config file): {0}", root);
                return false;
            }

            Logger.Debug("Root exists: {0}", root);
            return true;
        }

        private bool DetectExchange()
        {
            // Versions are probed newest first, so if several have registry keys, the newest one
            // found wins. A null or empty MsiInstallPath simply moves on to the next version.
            var versionsToInvestigate = new List<ExchangeWebComponent.Version>(3)
                {
                    ExchangeWebComponent.Version.Exchange2013AndNewer,
                    ExchangeWebComponent.Version.Exchange2010,
                    ExchangeWebComponent.Version.Exchange2007
                };

            foreach (var versionToInvestigate in versionsToInvestigate)
            {
                // Asks explicitly for the 64-bit registry view rather than the process default.
                var couldBeWebrootString = RegistryWrapper.GetValue(RegistryView.Registry64,
                    RegistryHive.LocalMachine, versionToInvestigate.RegistryKey, "MsiInstallPath");
                if(!String.IsNullOrEmpty(couldBeWebrootString))
                {
                    Logger.Trace("Found Exchange installation at '{0}'.", couldBeWebrootString);
                    _installRoot = couldBeWebrootString;
                    _version = versionToInvestigate;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gated on the same outcomes as the other accessors. The SID is requested for the
        /// LocalSystem identity type on this machine, whatever Exchange version was detected.
        /// </summary>
        public override SecurityIdentifier AppPoolAccountSid
        {
            get
            {
                if (Outcome != TaskOutcome.Success && Outcome != TaskOutcome.Warning)
                    throw new InvalidOperationException(
                        "The App Pool Account Sid cannot be determined if the evaluation outcome was not successful.");

                return IisHelper.GetSidForApplicationPool(ProcessModelIdentityType.LocalSystem, Environment.MachineName, _domainHelper);
            }
        }

        /// <summary>
        /// Like Version and AppPoolAccountSid, this accepts a Warning outcome too, since
        /// _installRoot is already set by then.
        /// </summary>
        public string InstallRoot
        {
            get
            {
                if (Outcome != TaskOutcome.Success && Outcome != TaskOutcome.Warning)
                    throw new InvalidOperationException(
                        "The WebRoot cannot be determined if the evaluation outcome was not successful.");

                return _installRoot;
            }
        }

        /// <summary>
        /// The Exchange version chosen by DetectExchange. Its HasFrontEnd and HasControlPanel flags
        /// decided which missing roots were excused.
        /// </summary>
        public ExchangeWebComponent.Version Version
        {
            get 
            {
                if (Outcome != TaskOutcome.Success && Outcome != TaskOutcome.Warning)
                    throw new InvalidOperationException(
                        "The Exchange version cannot be determined if the evaluation outcome was not successful.");

                return _version;
            }
        }
    }
}
