/*
 * Base for directory accounts identified by a SID or, through subclass constructors, by another
 * identity kind. Subclasses set IdentityType and IdentityValue and supply GetPrincipal, which this
 * class calls to resolve the account's SID.
 */
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using NLog;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    ///     Creates a new AlrilixAdAccount.<br/>
    ///     Implements the following:<br/>
    ///     <see cref="IAlrilixAdAccount"/>
    /// </summary>
    public abstract class AlrilixAdAccount : IAlrilixAdAccount
    {
        protected readonly DomainHelper DomainHelper;
        
        protected AlrilixAdAccount(
            DomainHelper domainHelper)
        {
            this.DomainHelper = domainHelper;
        }

        protected AlrilixAdAccount(
            DomainHelper domainHelper,
            SecurityIdentifier sid)
            : this(domainHelper)
        {
            IdentityType = IdentityType.Sid;
            // Stored as the SID's string form, which FindByIdentity accepts together with
            // IdentityType.Sid.
            IdentityValue = sid.ToString();
        }

        protected IdentityType IdentityType { get; set; }

        protected string IdentityValue { get; set; }

        public SecurityIdentifier Sid
        {
            get
            {
                // Each read opens a new context and looks the account up again, and both are
                // disposed before the SID is returned.
                using (var domainContext = DomainHelper.GetPrincipalContext())
                using (var principal = GetPrincipal(domainContext))
                {
                    return principal.Sid;
                }
            }
        }

        public abstract AuthenticablePrincipal GetPrincipal(PrincipalContext domainContext);
    }
}
