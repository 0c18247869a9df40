/*
 * Resolves a computer account in the directory, either by name or by SID. When no match exists it
 * throws an exception instead of returning null.
 */
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using NLog;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    ///     Creates a new AlrilixAdAccount for a windows computer.
    /// </summary>
    public class AlrilixAdComputerAccount : AlrilixAdAccount
    {
        public AlrilixAdComputerAccount(
            DomainHelper domainHelper,
            string name)
            : base(domainHelper)
        {
            // IdentityType.Name makes FindByIdentity match on the account's name.
            IdentityType = IdentityType.Name;
            IdentityValue = name;
        }

        public AlrilixAdComputerAccount(
            DomainHelper domainHelper,
            SecurityIdentifier sid)
            : base(domainHelper, sid)
        {
        }

        public override AuthenticablePrincipal GetPrincipal(PrincipalContext domainContext)
        {
            // Logs IdentityValue for both constructors, so after the SID constructor it shows the
            // SID string.
            Logger.Info("Looking(4) for computers with the name '{0}'", IdentityValue);
            var principal = ComputerPrincipal.FindByIdentity(domainContext, this.IdentityType, this.IdentityValue);
            if (principal == null)
            {
                // Callers such as the base Sid property get this exception rather than a null
                // principal.
                throw new ActiveDirectoryObjectNotFoundException(string.Format("Unable to find computer account '{0}'.", IdentityValue));
            }

            return principal;
        }
        
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
