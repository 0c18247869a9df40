/*
 * Hands the trusted certificate hashes to the VerifyInvitationPrereq instance obtained from
 * PrerequisiteFactory, then resets that prerequisite.
 */
using System;

using NLog;
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Prerequisites;

namespace WELVALIA.Installer.Bootstrapper
{
    class CoreCertificateTrustBootstrapper
    {
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        internal static void ConfigurePrereqs(string trustedCertHash, string trustedCertHash_Ext)
        {
            Logger.Trace("Configuring prereqs");

            // A null or empty hash leaves the prereq's current value untouched; only non-empty
            // hashes are set.
            if (!String.IsNullOrEmpty(trustedCertHash))
            {
                Logger.Trace("Certificate hash to accept in prerequisites (primary): {0}", trustedCertHash);
                PrerequisiteFactory.Get<VerifyInvitationPrereq>().SetTrustedCertificateHash_Primary(trustedCertHash);
            }

            if (!String.IsNullOrEmpty(trustedCertHash_Ext))
            {
                Logger.Trace("Certificate hash to accept in prerequisites (secondary): {0}", trustedCertHash_Ext);
                PrerequisiteFactory.Get<VerifyInvitationPrereq>().SetTrustedCertificateHash_Secondary(trustedCertHash_Ext);
            }

            // Reset is called on every call after both setters, even when neither hash was
            // supplied.
            PrerequisiteFactory.Get<VerifyInvitationPrereq>().Reset();
        }
    }
}
