using System.Security.Principal;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Network;


namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Checks whether the current account is a member of the domain administrator group.
    /// </summary>
    public class DomainAdminPrereq : WellKnownGroupMembershipPrereq
    {
        #region Constructors
        /// <summary>
        /// The final argument is passed through to the base group check; its meaning lies in
        /// WellKnownGroupMembershipPrereq.
        /// </summary>
        public DomainAdminPrereq(DomainHelper domainHelper)
            : base(domainHelper, WellKnownSidType.AccountDomainAdminsSid, true)
        {
        }
        #endregion

        #region Prerequisite
        public override string Title
        {
            get
            {
                return "Domain Admin privileges";
            }
        }
        #endregion
    }

    /// <summary>
    /// Wrapper around DomainAdmin prereq providing Title and Result marked with uninstall.
    /// </summary>
    public class DomainAdminPrereq_Uninstall : DomainAdminPrereq
    {
        /// <summary>
        /// Runs the same domain admin check during uninstall, marking title and result as uninstall
        /// ones.
        /// </summary>
        public DomainAdminPrereq_Uninstall(DomainHelper domainHelper)
            : base(domainHelper)
        {
        }

        public override string Title
        {
            get { return WrapTitleUninst(base.Title); }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            return WrapResultUninst(base.ExecuteInternal());
        }
    }
}
