/*
 * Remote Desktop Web Access prerequisite for database integration; detection and the WebRoot guard
 * live in RemoteDesktopWebPrereqBase.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class NonADRemoteDesktopWebPrereq : RemoteDesktopWebPrereqBase
    {
        public NonADRemoteDesktopWebPrereq(DomainHelper domainHelper) : base(domainHelper, IntegrationMode.Database) { }
    }
}
