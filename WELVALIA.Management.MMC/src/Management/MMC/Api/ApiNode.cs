using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Shared.Statistics.Mmc;
using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC.Api
{
    /// <summary>
    /// Scope node for the API credentials list; registers itself once under the AuthApi tab key.
    /// </summary>
    public class ApiNode : RefreshableScopeNode
    {
        public ApiNode():base(true)
        {
            // The check keeps a second instance from throwing on a duplicate key; the first one
            // registered stays in the map.
            if (!SnapIn.ScopeNodeMap.ContainsKey(MmcTabs.AuthApi))
            {
                SnapIn.ScopeNodeMap.Add(MmcTabs.AuthApi, this);
            }
            // Create and add a MmcListViewDescription to the ViewDescriptions collection.
            ViewDescriptions.Add( new MmcListViewDescription()
            {
                DisplayName = "API Credentials",
                ViewType = typeof( ApiCredentialsListView ),
                Options = MmcListViewOptions.ExcludeScopeNodesInResultList
            } );
            // Set the default view to the first MmcListViewDescription in the collection.
            ViewDescriptions.DefaultIndex = 0;
        }
    }
}
