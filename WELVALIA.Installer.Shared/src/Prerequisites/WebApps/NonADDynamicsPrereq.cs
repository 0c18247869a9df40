/*
 * Dynamics CRM prerequisite for database integration; all checking is inherited from
 * DynamicsPrereqBase.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class NonADDynamicsPrereq : DynamicsPrereqBase
    {
        public NonADDynamicsPrereq(DomainHelper domainHelper) : base(domainHelper, IntegrationMode.Database) { }
    }
}
