/*
 * Remote Web Access prerequisite for database integration; folder probing and the stored values
 * come from RemoteWebAccessPrereqBase.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class NonADRemoteWebAccessPrereq : RemoteWebAccessPrereqBase
    {
        public NonADRemoteWebAccessPrereq(DomainHelper domainHelper) : base(domainHelper, IntegrationMode.Database) { }
    }
}
