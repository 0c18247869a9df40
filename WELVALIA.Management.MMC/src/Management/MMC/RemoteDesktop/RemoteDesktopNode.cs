/*
 * Scope node for the remote desktop settings page, pairing RemoteDesktopFormView with
 * RemoteDesktopControl; the constructor registers it in the snap-in's node map unless that key is
 * already taken.
 */
using Microsoft.ManagementConsole;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Services.Shared.Statistics.Mmc;

namespace WELVALIA.Management.MMC.RemoteDesktop
{
    class RemoteDesktopNode : WpfScopeNodeFor<RemoteDesktopFormView, RemoteDesktopControl>
    {
        public RemoteDesktopNode()
            : base("Remote Desktop Settings", displayInBrowseTab: true)
        {
            if (!SnapIn.ScopeNodeMap.ContainsKey(MmcTabs.RemoteDesktop))
				SnapIn.ScopeNodeMap.Add(MmcTabs.RemoteDesktop, this);
        }
    }
}
