/*
 * Remote Web Access prerequisite for Active Directory integration; folder probing and the stored
 * values come from RemoteWebAccessPrereqBase.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class ADRemoteWebAccessPrereq : RemoteWebAccessPrereqBase
    {
        public ADRemoteWebAccessPrereq(DomainHelper domainHelper) : base(domainHelper, IntegrationMode.ActiveDirectory) { }
    }
}
