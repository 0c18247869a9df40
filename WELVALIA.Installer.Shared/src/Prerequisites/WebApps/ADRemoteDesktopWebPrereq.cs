/*
 * Remote Desktop Web Access prerequisite for Active Directory integration; detection and the
 * WebRoot guard live in RemoteDesktopWebPrereqBase.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class ADRemoteDesktopWebPrereq : RemoteDesktopWebPrereqBase
    {
        public ADRemoteDesktopWebPrereq(DomainHelper domainHelper) : base(domainHelper, IntegrationMode.ActiveDirectory) { }
    }
}
