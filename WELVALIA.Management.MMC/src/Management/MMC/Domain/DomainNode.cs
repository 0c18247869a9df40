/*
 * Builds the domain scope node, whose child nodes depend on server state. The constructor adds the
 * fixed nodes in order and probes the RADIUS, Windows login and remote desktop nodes through one
 * ErrorHandlingChain, so the first failing probe skips the later ones. Each refresh re-runs the
 * probes. AddOrRemoveNode uses the snap-in's ScopeNodeMap to decide whether a node is added or
 * removed. The node records itself in that map under the Domain tab.
 */
using System;
using WELVALIA.Management.MMC.AdvancedSettings;
using WELVALIA.Management.MMC.Api;
using WELVALIA.Management.MMC.HardTokens;
using WELVALIA.Management.MMC.LocalLogin;
using WELVALIA.Management.MMC.RemoteDesktop;
using WELVALIA.Management.MMC.Settings;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Utilities.Network;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using WELVALIA.Services.Shared.Statistics.Mmc;
using MmcRadius = WELVALIA.Management.MMC.Radius;

namespace WELVALIA.Management.MMC.Domain
{
    internal class DomainNode : WpfScopeNodeFor<DomainFormView, DomainControl>
    {
        public DomainNode() : base(DetermineNodeName(), false)
        {
            // ErrorHandlingChain swallows a failing step's exception, so the surrounding
            // WithErrorHandling shows no dialog for it and the fixed nodes below are still added.
            var executionChain = new ErrorHandlingChain();

            Children.Add(new SettingsNode());

            WithErrorHandling(() =>
            {
                executionChain.Execute(AddOrRemoveRadiusNode);
            });

            Children.Add(new AdvancedSettingsNode());

            WithErrorHandling(() =>
            {
                executionChain.Execute(AddOrRemoveLocalLoginNode);
            });

            WithErrorHandling(() =>
            {
                executionChain.Execute(AddOrRemoveRemoteDesktopNode);
            });

            Children.Add(new HardTokensNode { DisplayName = "Hard Tokens" });
            Children.Add(new ApiNode { DisplayName = "API Credentials" });

            // Only the first domain node is recorded; a later instance leaves the existing entry
            // in place.
            if(!SnapIn.ScopeNodeMap.ContainsKey(MmcTabs.Domain))
            {
                SnapIn.ScopeNodeMap.Add(MmcTabs.Domain, this);
            }
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            // Runs the registered form view refresh before the child nodes are re-evaluated.
            base.OnRefresh(status);

            // One handler covers all three probes, so an exception in one skips the later ones
            // until the next refresh.
            WithErrorHandling(() =>
            {
                AddOrRemoveRadiusNode();
                AddOrRemoveLocalLoginNode();
                AddOrRemoveRemoteDesktopNode();
            });
        }

        private void AddOrRemoveRadiusNode()
        {
            var isVisible = true;

            AddOrRemoveNode(MmcTabs.Radius, isVisible, () =>
            {
                return new MmcRadius.RadiusNode { DisplayName = "RADIUS Servers" };
            });
        }

        private void AddOrRemoveLocalLoginNode()
        {
            // The node is shown when the windows_login component returns at least one setting.
            var windowsLoginSettings = Services.Connector.Connector.Instance.ApiService_Management.GetComponentSettings("windows_login");
            var shouldBeVisible = windowsLoginSettings.Count > 0;

            AddOrRemoveNode(MmcTabs.LocalLogin, shouldBeVisible, () =>
            {
                return new LocalLoginNode {DisplayName = "Windows Login Settings"};
            });
        }

        private void AddOrRemoveRemoteDesktopNode()
        {
            var isEnabled = Services.Connector.Connector.Instance.ApiService_Management.GetComponentSettings("rdp").Count > 0;

            AddOrRemoveNode(MmcTabs.RemoteDesktop, isEnabled, () =>
            {
                return new RemoteDesktopNode {DisplayName = "Remote Desktop Settings"};
            });
        }

        /// <summary>
        /// There are four cases. Wanted and present, or unwanted and absent, change nothing. Wanted
        /// and absent adds the factory's node. Unwanted and present removes the node from Children
        /// and from the map. Example: rdp returns zero settings while RemoteDesktop is mapped, so
        /// that node is removed. Adding does not touch the map, so lookups see only entries placed
        /// there elsewhere.
        /// </summary>
        private void AddOrRemoveNode(MmcTabs tab, bool shouldBeVisible, Func<ScopeNode> factory)
        {
            var foundNode = SnapIn.ScopeNodeMap.ContainsKey(tab) ? SnapIn.ScopeNodeMap[tab] : null;

            if (shouldBeVisible)
            {
                if (foundNode != null)
                {
                    return;
                }

                Children.Add(factory());
            }
            else
            {
                if (foundNode == null)
                {
                    return;
                }

                Children.Remove(foundNode);
                SnapIn.ScopeNodeMap.Remove(tab);
            }
        }

        private static string DetermineNodeName()
        {
            // Falls back to a placeholder name when the machine's domain name is unavailable.
            return NetworkProperties.DomainNameOrNull ?? "<current domain>";
        }
    }
}
