/*
 * Scope node for hard tokens. It registers itself in the snap-in's scope node map under the hard
 * tokens tab key and offers one list view, so selecting the node shows the token list.
 */
using NLog;
using Microsoft.ManagementConsole;
using WELVALIA.Management.MMC.WpfInterop;

namespace WELVALIA.Management.MMC.HardTokens
{
    internal class HardTokensNode : RefreshableScopeNode
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public HardTokensNode()
            : base(true)
        {
            var scopeNodeMap = SnapIn.ScopeNodeMap;
            // Registers only if the key is absent, so the first instance created stays the one in
            // the map.
            if (!scopeNodeMap.ContainsKey(Services.Shared.Statistics.Mmc.MmcTabs.HardTokens))
                scopeNodeMap.Add(Services.Shared.Statistics.Mmc.MmcTabs.HardTokens, this);

            AddViewDescriptions();
        }

        private void AddViewDescriptions()
        {
            // ExcludeScopeNodes keeps child scope nodes out of the results pane, leaving only the
            // token rows that HardTokenListView adds.
            ViewDescriptions.Add(new MmcListViewDescription
                                                                {
                                                                    DisplayName = "Hard Tokens",
                                                                    ViewType = typeof(HardTokenListView),
                                                                    Options = MmcListViewOptions.ExcludeScopeNodes
                                                                });
        }
    }
}
