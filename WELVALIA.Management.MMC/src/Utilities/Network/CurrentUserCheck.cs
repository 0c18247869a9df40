/*
 * Decides whether the user running the process belongs to the domain's ALRILIX Admins group. It
 * checks the Windows logon token first and, if that says no, asks the directory through
 * DomainHelper.
 */
using System.Diagnostics;
using System.Security.Principal;
using NLog;


namespace WELVALIA.Utilities.Network
{
    /// <summary>
    /// Grants the admin console only to members of the domain's "ALRILIX Admins" group.
    /// </summary>
    public class CurrentUserCheck
    {
        private DomainHelper _domainHelper;

        public CurrentUserCheck()
        {
            _domainHelper = new DomainHelper();
        }

        /// <summary>
        /// Any exception from DomainHelper or the identity calls propagates to the caller rather
        /// than counting as false.
        /// </summary>
        public bool IsAlrilixAdmin()
        {
            Logger.Trace("Checking if is ALRILIX Admin");
            // Builds a role name of the form DOMAIN\ALRILIX Admins for IsInRole.
            string requiredRole = (_domainHelper.GetDomain(null).Name + "\\" + "ALRILIX Admins");
            Logger.Trace("Required role: {0}", requiredRole);
            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
            Logger.Trace("Current user: {0}", currentIdentity.Name);
            WindowsPrincipal currentPrincipal = new WindowsPrincipal(currentIdentity);
            // IsInRole checks the group SIDs held in the current token, which reflect membership
            // as of logon.
            if (currentPrincipal.IsInRole(requiredRole))
            {
                Logger.Trace("Is in required role");
                return true;
            }
            else
            {
                Logger.Debug("Querying directly against AD");
                // Falls back to a directory query, which can see a membership the token does not
                // hold, such as one granted after logon.
                if (_domainHelper.VerifyGroupMembership(currentIdentity.Name, requiredRole))
                {
                    Logger.Trace("Is in required role (verified using AD)");
                    return true;
                }

                Logger.Trace("Missing role {0}: {1}", requiredRole, currentIdentity.Name);
                return false;
            }
        }
        
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
