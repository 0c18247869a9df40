/*
 * Resolves a managed service account by SAM account name or SID, searching through
 * ComputerPrincipal and throwing when no match is found.
 */
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using NLog;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    ///     Creates a new AlrilixAdAccount for a managed service account.
    /// </summary>
    public class AlrilixManagedServiceAccount : AlrilixAdAccount
    {
        public AlrilixManagedServiceAccount(
            DomainHelper domainHelper,
            string samAccountName)
            : base(domainHelper)
        {
            // Uses the same identity kind as the user account class; only the principal type
            // searched differs.
            IdentityType = IdentityType.SamAccountName;
            IdentityValue = samAccountName;
        }

        public AlrilixManagedServiceAccount(
            DomainHelper domainHelper,
            SecurityIdentifier sid)
            : base(domainHelper, sid)
        {
        }

        public override AuthenticablePrincipal GetPrincipal(PrincipalContext domainContext)
        {
            Logger.Info("Looking(5) for managed service accounts with the samaccountname '{0}'", IdentityValue);
            // Managed service accounts derive from the computer object class in Active Directory,
            // which is why ComputerPrincipal can find them.
            var principal = ComputerPrincipal.FindByIdentity(domainContext, this.IdentityType, this.IdentityValue);
            if (principal == null)
            {
                // The message names the looked-up value so a missing account can be traced in the
                // logs.
                throw new ActiveDirectoryObjectNotFoundException(string.Format("Unable to find managed service account '{0}'.", IdentityValue));
            }

            return principal;
        }
        
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
