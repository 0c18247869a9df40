using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC.WpfInterop
{
    /// <summary>
    /// Node that supports registration of additional action for node's refresh
    /// </summary>
    public class RefreshableScopeNode: WelvaliaScopeNode
    {
        /// <summary>
        /// Holds at most one action; a new registration replaces the old one.
        /// </summary>
        private System.Action RefreshAction;

        public RefreshableScopeNode() { }

        public RefreshableScopeNode(bool hideExpansionIcon) : base(hideExpansionIcon) { }

        protected override void OnRefresh(AsyncStatus status)
        {
            if (RefreshAction != null)
            {
                RefreshAction();
            }
            // The registered action runs before the base refresh.
            base.OnRefresh(status);
        }

        /// <summary>
        /// Registers action that we want to be triggered upon node's Refresh event
        /// </summary>
        private void RegisterNodeRefreshAction(System.Action action)
        {
            RefreshAction = action;
            // Registering also enables the Refresh verb, so the node shows Refresh only once an
            // action exists.
            EnabledStandardVerbs |= StandardVerbs.Refresh;
        }

        /// <summary>
        /// Registers action that we want to be triggered upon node's Refresh event. This is the static method that actually does the work, but 
        /// it's not achievable to expose it as a normal function, because the actual call is executed inside MMC.exe.
        /// </summary>
        public static void RegisterNodeRefreshActionFor(View view, System.Action action)
        {
            // Views on other scope node types are ignored without error.
            var node = view.ScopeNode as RefreshableScopeNode;

            if (node != null)
            {
                node.RegisterNodeRefreshAction(action);
            }
        }
    }
}
