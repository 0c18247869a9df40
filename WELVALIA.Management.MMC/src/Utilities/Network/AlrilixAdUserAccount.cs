/*
 * Resolves a user account in the directory by SAM account name or by SID, throwing when none is
 * found.
 */
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    ///     Creates a new AlrilixAdAccount for a user account.
    /// </summary>
    public class AlrilixAdUserAccount : AlrilixAdAccount
    {
        public AlrilixAdUserAccount(
            DomainHelper domainHelper,
            string samAccountName)
            : base(domainHelper)
        {
            // Set after the base constructor, which leaves the identity unset on this path.
            IdentityType = IdentityType.SamAccountName;
            IdentityValue = samAccountName;
        }

        public AlrilixAdUserAccount(
            DomainHelper domainHelper,
            SecurityIdentifier sid)
            : base(domainHelper, sid)
        {
        }

        public override AuthenticablePrincipal GetPrincipal(PrincipalContext domainContext)
        {
            // FindByIdentity returns null when nothing matches and throws when the identity is
            // ambiguous; only the null case is turned into the exception below.
            var principal = UserPrincipal.FindByIdentity(domainContext, this.IdentityType, this.IdentityValue);
            if (principal == null)
            {
                throw new ActiveDirectoryObjectNotFoundException(string.Format("Unable to find user account '{0}'.", IdentityValue));
            }

            return principal;
        }
    }
}
