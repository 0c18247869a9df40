/*
 * Checks that the current Windows user belongs to a well-known group identified by its SID, as the
 * base for admin-type checks. ExecuteInternal first tries the configured scope, either the forest
 * root domain or the current domain. If that does not succeed, it tries the other scope and
 * returns that second result. Each attempt rejects local accounts and looks up the group SID
 * through the shared DomainHelper. It then tests the token's groups, falling back to a directory
 * lookup for nested or recent membership. Every exception becomes a Failure.
 */
using System;
using System.Linq;
using System.Security.Principal;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public abstract class WellKnownGroupMembershipPrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly DomainHelper _domainHelper;
        private readonly WellKnownSidType _wellKnownSidType;
        /// <summary>
        /// Chooses which scope is tried first; the other scope is tried second when the first
        /// attempt does not succeed.
        /// </summary>
        private readonly bool _forestRootGroup;

        protected WellKnownGroupMembershipPrereq(DomainHelper domainHelper, WellKnownSidType wellKnownGroup, bool forestRootGroup = false)
        {
            _domainHelper = domainHelper;
            _wellKnownSidType = wellKnownGroup;
            _forestRootGroup = forestRootGroup;
        }

        protected TaskBase.ResultWrapper ExecuteInternalNoThrow(bool forestRootGroup)
        {
            try
            {
                //check primary membership
                if (string.Equals(Environment.UserDomainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    // A user domain name equal to the machine name means the account is local to
                    // this computer.
                    Logger.Error("Setup executed as {0}, who is not a domain user.", Environment.UserDomainName);
                    return Failure("The current user is not a domain user.");
                }

                //well-known group
                SecurityIdentifier groupSid;

                if (forestRootGroup)
                {
                   Logger.Trace("Looking up forest level well known group sid.");
                   groupSid = _domainHelper.GetWellKnownForestRootDomainSid(_wellKnownSidType);
                }
                else
                {
                    Logger.Trace("Looking up domain level well known group sid.");
                    groupSid = _domainHelper.GetWellKnownSid(_wellKnownSidType);
                }

                //group membership
                WindowsIdentity identity = WindowsIdentity.GetCurrent();

                // The token lists the memberships in effect at logon; when the SID is absent
                // there, the directory is queried instead.
                if (!identity.Groups.Any(groupRef => groupSid.Equals(new SecurityIdentifier(groupRef.Value))))
                {
                    //group is known, get its configured name
                    var group = new AlrilixAdGroup(_domainHelper, groupSid);

                    //check nested membership
                    if(!group.IsMember(identity.Name, true))
                    {
                        return Failure(string.Format("The current user is not a member of the {0} group.", group.Name));
                    }

                    //check elevation so that we can report correct error for missing elevation
                    if (UacHelper.CheckIfIsAdmin() == UacHelper.UacResult.CAN_BE_ADMIN)
                    {
                        // A directory member whose SID is missing from the token succeeds only if
                        // UacHelper reports the process can be elevated; otherwise the user is
                        // told to start a new login session.
                        return Success;
                    }

                    return Failure(string.Format("The current user was recently added to the {0} group, but needs to restart the login session for the changes to take effect.", group.Name));
                }

                return Success;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed SID lookup, is reported as a domain controller
                // problem.
                Logger.Error(ex, "Unhandled exception while checking group membership");
                return Failure("Unable to contact a Domain Controller.");
            }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // gets the first and second forest Enterprise Admins groups (it is still the same person benefit-wise, we need to provide one valid)
            var result = ExecuteInternalNoThrow(_forestRootGroup);
            // Only a non-success outcome triggers the second attempt, and its result, message
            // included, replaces the first.
            if (result.Outcome != TaskOutcome.Success) result = ExecuteInternalNoThrow(!_forestRootGroup);

            return result;
        }
    }
}
