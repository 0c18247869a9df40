/*
 * Requires the current user to belong to Schema Admins, looking first at the forest root domain's
 * group. The uninstall variant reuses the same check and passes its title and result through the
 * TaskBase uninstall helpers.
 */
using System.Security.Principal;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class SchemaAdminPrereq : WellKnownGroupMembershipPrereq
    {
        /// <summary>
        /// Passing forestRootGroup true makes the base try the forest root SID first and the domain
        /// SID second.
        /// </summary>
        public SchemaAdminPrereq(DomainHelper domainHelper)
            : base(domainHelper, WellKnownSidType.AccountSchemaAdminsSid, true)
        {
        }

        public override string Title { get { return "Schema Admin privileges"; } }
    }

    public class SchemaAdminPrereq_Uninstall : SchemaAdminPrereq
    {
        public SchemaAdminPrereq_Uninstall(DomainHelper domainHelper)
            : base(domainHelper)
        {
        }

        public override string Title { get { return TaskBase.WrapTitleUninst(base.Title); } }
        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            return TaskBase.WrapResultUninst(base.ExecuteInternal());
        }
    }
}
