/*
 * Exchange OWA prerequisite for database integration; all checks and account properties come from
 * OwaPrerequisiteBase.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class NonADOwaPrerequisite : OwaPrerequisiteBase
    {
        public NonADOwaPrerequisite(DomainHelper domainHelper) : base(domainHelper, IntegrationMode.Database) { }
    }
}
