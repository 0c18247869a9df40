/*
 * Fails when the setup process runs under a local account rather than a domain account. Exceptions
 * are caught and also turned into a failure.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Check to determine if the current account is a domain member
    /// </summary>
    public class DomainMemberPrereq : PrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Prerequisite
        public override string Title
        {
            get
            {
                return "Active Directory membership";
            }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                // For a local account the user's domain name is the computer name. For example,
                // "PC01" on machine "pc01" matches, because the comparison ignores case, so the
                // user is treated as not in a domain.
                if (String.Equals(Environment.UserDomainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Error("Setup executed as {0}, who is not a domain user.", Environment.UserDomainName);
                    return TaskBase.Failure("The current user is not a domain user.");
                }
                return TaskBase.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while checking domain membership.");
                // Any exception while reading the environment means the check cannot confirm
                // membership, so it fails rather than passing.
                return TaskBase.Failure("Error while checking domain membership. Please verify " +
                                              "that the installer is being run by a member of the domain.");
            }
        }
        #endregion
    }
}
