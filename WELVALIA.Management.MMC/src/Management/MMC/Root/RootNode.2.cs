/*
 * Top-level scope node offering only the Refresh verb; a refresh clears the snap-in error,
 * rebuilds the children from a single DomainNode and reports completion.
 */
using Microsoft.ManagementConsole;
using WELVALIA.Management.MMC.Domain;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.WpfInterop;

namespace WELVALIA.Management.MMC.Root
{
    class RootNode : WpfScopeNodeFor<RootFormView, RootControl>
    {
        public RootNode()
            : base("SOLVEREN Secure Authentication", displayInBrowseTab: false)
        {
            this.EnabledStandardVerbs = StandardVerbs.Refresh;
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            SnapIn.SetNotError();

            Children.Clear();
            // Clearing lets rebuilt nodes register again, since nodes such as RemoteDesktopNode
            // skip keys already present.
            SnapIn.ScopeNodeMap.Clear();

            Children.Add(new DomainNode());

            status.Complete("Management Console Loaded", true);
        }
    }
}
