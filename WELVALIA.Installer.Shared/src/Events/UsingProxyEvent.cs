/*
 * Marks that the installer is using a proxy, as a UsingProxy installer event with no extra
 * properties.
 */
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Shared.Statistics;

namespace WELVALIA.Installer.Shared.Events
{
    public class UsingProxyEvent : InstallerEvent
    {
        public UsingProxyEvent()
            : base(InstallerEventTypes.UsingProxy)
        {
        }
    }
}
