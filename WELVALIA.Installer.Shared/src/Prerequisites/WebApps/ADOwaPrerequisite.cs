/*
 * Exchange OWA prerequisite for Active Directory integration; all checks and account properties
 * come from OwaPrerequisiteBase.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class ADOwaPrerequisite : OwaPrerequisiteBase
    {
        public ADOwaPrerequisite(DomainHelper domainHelper) : base(domainHelper, IntegrationMode.ActiveDirectory) { }
    }
}
