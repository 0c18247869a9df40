/*
 * Reads the domain's msDS-Behavior-Version and requires at least level 1. A level-0 domain that is
 * not in mixed mode, meaning Windows 2000 native, also passes. Any error while reading the
 * directory becomes a failure that reports the Domain Controller as unreachable.
 */
using System;
using WELVALIA.Utilities.Network;
using WELVALIA.Installer.Shared.Tasks;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Check for required Domain Functional Level in domain that the product will be installed into
    /// </summary>
    public class DomainFunctionalLevelPrereq : PrerequisiteBase
    {
        private readonly DomainHelper _domainHelper;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DomainFunctionalLevelPrereq(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }

        #region Prerequisite
        public override string Title
        {
            get { return "Domain functional level"; }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                using (var domainEntry = _domainHelper.GetDomainDirectoryEntry())
                {
                    // The cast assumes that the attribute is present and holds an int. A missing
                    // value throws and lands in the catch.
                    var mode = (int)domainEntry.Properties["msDS-Behavior-Version"].Value;
                    // A level-0 domain passes only when nTMixedDomain is 0. With mode 0 and
                    // nTMixedDomain 1, mode stays 0 and the check fails.
                    if (mode == 0 && (int)domainEntry.Properties["nTMixedDomain"].Value == 0)
                        mode = 1;
                    if (mode < 1)
                        return TaskBase.Failure("A domain functional level of 2000 Native or later is required.  Please raise your domain functional level before re-running setup.");
                    return TaskBase.Success;
                }
            }
            catch (Exception ex)
            {
                // Every exception, including a failed cast, is reported to the user as a contact
                // failure. The real cause goes only to the log.
                Logger.Error(ex, "Unhandled exception while checking domain functional level");
                return TaskBase.Failure("Unable to contact a Domain Controller.");
            }
        }
        #endregion
    }
}
