/*
 * Dynamics CRM prerequisite for Active Directory integration; all checking is inherited from
 * DynamicsPrereqBase.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class ADDynamicsPrereq : DynamicsPrereqBase
    {
        public ADDynamicsPrereq(DomainHelper domainHelper) : base(domainHelper, IntegrationMode.ActiveDirectory) { }
    }
}
