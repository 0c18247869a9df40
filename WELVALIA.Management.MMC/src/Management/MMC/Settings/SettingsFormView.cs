/*
 * Backs the basic settings view by moving settings between the management API and the view model.
 * Loading reads the core settings plus one whitelist flag per component type and clears each
 * section's IsDirty. Saving a section writes its values back and clears IsDirty, and cancel
 * reloads from the server. Initialization checks which web components have settings, hooks the
 * view model's save, cancel and show events, and registers a node refresh action that repeats
 * detection and reload. Component type keys such as iis_owa tie together the reads, writes,
 * detection and computers dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Shared.Statistics.Mmc;
using WELVALIA.Utilities.Whitelist;
using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC.Settings
{
    public class SettingsFormView : WpfFormViewFor<SettingsControl, SettingsControlViewModel>
    {
        /// <summary>
        /// Detection runs before the event handlers are attached, and again inside the registered
        /// refresh action; showing the view alone does not repeat it.
        /// </summary>
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            WithErrorHandling(() => 
            {
                DetectInstalledComponents();
            });

            // Each section's save and cancel events map to its own handler; the show-computers
            // events of the ADFS and web-app lists each open a dialog for one component type.
            ViewModel.TrustedNetworks.OnSave += OnTrustedNetworksSave;
            ViewModel.TrustedNetworks.OnCancel += OnTrustedNetworksCancel;
            ViewModel.TrustedNetworks.OnWebConsole += OnTrustedNetworksWebConsole;

            ViewModel.Mobile.OnSave += OnMobileSave;
            ViewModel.Mobile.OnCancel += OnMobileCancel;

            ViewModel.Radius.OnShowRadius += OnRadiusShowServers;

            ViewModel.ADFS.Computers.OnShowComputers += OnShowADFS;
            ViewModel.WebApps.OwaComputers.OnShowComputers += OnShowOwa;
            ViewModel.WebApps.EcpComputers.OnShowComputers += OnShowEcp;
            ViewModel.WebApps.SharePointComputers.OnShowComputers += OnShowSharePoint;
            ViewModel.WebApps.RdwaComputers.OnShowComputers += OnShowRdwa;
            ViewModel.WebApps.DynamicsComputers.OnShowComputers += OnShowDynamics;
            ViewModel.WebApps.RwaComputers.OnShowComputers += OnShowRwa;
            

            // The action run on a node refresh repeats component detection and then reloads both
            // settings sections, each step in its own error-handling wrapper.
            RefreshableScopeNode.RegisterNodeRefreshActionFor(this, () =>
            {
                WithErrorHandling(() =>
                {
                    DetectInstalledComponents();
                });

                Refresh();
            });
        }

        /// <summary>
        /// Reloads from the server each time the view is shown, so unsaved edits in either section
        /// are replaced and IsDirty is cleared.
        /// </summary>
        protected override void OnShow()
        {
            Refresh();
        }

        private void Refresh()
        {
            WithErrorHandling(() =>
            {
                // Core settings are fetched once and shared by both sections rather than requested
                // per section.
                CoreSettings coreSettings = GetCurrentCoreSettings();
                UpdateTrustedNetworks(coreSettings);
                UpdateMobile(coreSettings);
            });
        }

        /// <summary>
        /// Copies the global whitelist values from the given core settings, then fetches component
        /// type settings separately and copies each type's whitelist flag into its own view model
        /// property.
        /// </summary>
        private void UpdateTrustedNetworks(CoreSettings currentCoreSettings)
        {
            // The IP list is passed through as text here; it is only parsed when the section is
            // saved.
            ViewModel.TrustedNetworks.IPListEnabled = currentCoreSettings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPList = currentCoreSettings.WhitelistIpList;

            // Component type flags come from a separate API call, so each trusted-network reload
            // makes its own request to the server besides the core settings read.
            List<ComponentTypeInfoWithSettings> componentTypeSettings = Connector.Instance.ApiService_Management.GetComponentTypeSettings();

            // Single throws if a key is missing or listed more than once, so the server's list
            // must hold exactly one entry for each of these twelve keys.
            ViewModel.TrustedNetworks.IPListEnabledOWA = componentTypeSettings.Single(x => x.Info.Key == "iis_owa").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledOWAControl = componentTypeSettings.Single(x => x.Info.Key == "iis_owa_ctrl_panel").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledSharepoint = componentTypeSettings.Single(x => x.Info.Key == "iis_sharepoint").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledRWA = componentTypeSettings.Single(x => x.Info.Key == "iis_rwa").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledRDWeb = componentTypeSettings.Single(x => x.Info.Key == "iis_rdweb").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledDynamics = componentTypeSettings.Single(x => x.Info.Key == "iis_dynamics").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledRDP = componentTypeSettings.Single(x => x.Info.Key == "rdp").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledRADIUS = componentTypeSettings.Single(x => x.Info.Key == "radius").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledADFSAdapter = componentTypeSettings.Single(x => x.Info.Key == "adfs").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledWebConsole = componentTypeSettings.Single(x => x.Info.Key == "webconsole").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledIdentityProvider = componentTypeSettings.Single(x => x.Info.Key == "identity_provider_connector").Settings.WhitelistEnabled.Value;
            ViewModel.TrustedNetworks.IPListEnabledCustom = componentTypeSettings.Single(x => x.Info.Key == "custom").Settings.WhitelistEnabled.Value;

            // Reset after loading so the section starts out with no pending changes.
            ViewModel.TrustedNetworks.IsDirty = false;
        }

        private void UpdateMobile(CoreSettings currentCoreSettings)
        {
            // Only the PIN flag and token name are read here; the rest of the core settings object
            // is ignored by this section.
            ViewModel.Mobile.IsPinRequired = currentCoreSettings.MobileAppPinEnforced.Value;
            ViewModel.Mobile.TokenName = currentCoreSettings.MobileAppTokenName;

            ViewModel.Mobile.IsDirty = false;
        }

        /// <summary>
        /// Sends a CoreSettings object with only the two mobile fields set, then clears IsDirty; if
        /// the call throws, IsDirty stays as it was.
        /// </summary>
        public void OnMobileSave(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var settings = new CoreSettings
                {
                    MobileAppPinEnforced = ViewModel.Mobile.IsPinRequired,
                    MobileAppTokenName = ViewModel.Mobile.TokenName
                };
                Connector.Instance.ApiService_Management.SetCoreSettings(settings);
                ViewModel.Mobile.IsDirty = false;
            });

        }

        /// <summary>
        /// Saves the trusted-network section in two calls: the global whitelist through
        /// SetCoreSettings, then every component type's flag through SetComponentTypeSettings. If
        /// the second call throws, the first is already stored and IsDirty stays unchanged.
        /// </summary>
        public void OnTrustedNetworksSave(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                // The parsed result is not kept; parsing runs before any server call, so an
                // exception from ParseFrom stops the save before anything is sent.
                var whitelist = new Whitelist();
                whitelist.ParseFrom(ViewModel.TrustedNetworks.IPList);

                CoreSettings settings = new CoreSettings
                {
                    WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabled,
                    WhitelistIpList = ViewModel.TrustedNetworks.IPList
                };
                Connector.Instance.ApiService_Management.SetCoreSettings(settings);

                // These twelve keys match those read in UpdateTrustedNetworks, though in a
                // different order; a new component type must be added to both lists.
                var componentTypeSettings = new List<ComponentTypeWithSettings>();

                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "iis_owa" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledOWA }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "iis_owa_ctrl_panel" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledOWAControl }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "iis_sharepoint" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledSharepoint }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "iis_rwa" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledRWA }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "iis_dynamics" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledDynamics }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "iis_rdweb" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledRDWeb }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "rdp" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledRDP }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "radius" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledRADIUS }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "adfs" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledADFSAdapter }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "webconsole" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledWebConsole }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "identity_provider_connector" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledIdentityProvider }
                });
                componentTypeSettings.Add(new ComponentTypeWithSettings
                {
                    Info = new ComponentTypeInfo_KeyOnly { Key = "custom" },
                    Settings = new ComponentTypeSettings { WhitelistEnabled = ViewModel.TrustedNetworks.IPListEnabledCustom }
                });

                // The whole list goes in one call, carrying every component type's flag whether or
                // not the user changed it.
                Connector.Instance.ApiService_Management.SetComponentTypeSettings(componentTypeSettings);

                ViewModel.TrustedNetworks.IsDirty = false;
            });
        }

        /// <summary>
        /// Discards edits by re-reading both core and component type settings from the server,
        /// which also clears IsDirty.
        /// </summary>
        public void OnTrustedNetworksCancel(object sender, EventArgs e)
        {
            WithErrorHandling(() => 
            {
                UpdateTrustedNetworks(GetCurrentCoreSettings());
            });
        }

        /// <summary>
        /// Discards mobile edits by reloading core settings from the server.
        /// </summary>
        public void OnMobileCancel(object sender, EventArgs e)
        {
            WithErrorHandling(() => 
            {
                UpdateMobile(GetCurrentCoreSettings());
            });
        }

        /// <summary>
        /// Navigates to the node registered under MmcTabs.Radius, so that node must already be in
        /// the snap-in's node map.
        /// </summary>
        public void OnRadiusShowServers(object sender, EventArgs e)
        {
            SelectScopeNode(
                this.SnapIn.ScopeNodeMap[MmcTabs.Radius]);
        }

        /// <summary>
        /// Each Show handler opens a modal ComputersForm with a display title and the component
        /// type key used elsewhere in this class; ShowDialog blocks until the form is closed.
        /// </summary>
        public void OnShowADFS(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var form = new WELVALIA.Management.MMC.Computers.ComputersForm(SnapIn, "AD FS", "adfs");
                form.ShowDialog();
            });
        }

        public void OnShowOwa(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var form = new WELVALIA.Management.MMC.Computers.ComputersForm(SnapIn, "Outlook Web App", "iis_owa");
                form.ShowDialog();
            });
        }

        public void OnShowEcp(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var form = new WELVALIA.Management.MMC.Computers.ComputersForm(SnapIn, "Exchange Control Panel", "iis_owa_ctrl_panel");
                form.ShowDialog();
            });
        }

        public void OnShowSharePoint(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var form = new WELVALIA.Management.MMC.Computers.ComputersForm(SnapIn, "SharePoint", "iis_sharepoint");
                form.ShowDialog();
            });
        }

        public void OnShowRdwa(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var form = new WELVALIA.Management.MMC.Computers.ComputersForm(SnapIn, "Remote Desktop Web Access", "iis_rdweb");
                form.ShowDialog();
            });
        }

        public void OnShowDynamics(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var form = new WELVALIA.Management.MMC.Computers.ComputersForm(SnapIn, "Dynamics CRM", "iis_dynamics");
                form.ShowDialog();
            });
        }

        public void OnShowRwa(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var form = new WELVALIA.Management.MMC.Computers.ComputersForm(SnapIn, "Remote Web Access", "iis_rwa");
                form.ShowDialog();
            });
        }

        /// <summary>
        /// Every call is a fresh request to the management API; no result is cached here.
        /// </summary>
        private static CoreSettings GetCurrentCoreSettings()
        {
            return Connector.Instance.ApiService_Management.GetCoreSettings();
        }

        /// <summary>
        /// Opens the web console at its IP whitelisting settings page through WebConsoleHelper.
        /// </summary>
        private void OnTrustedNetworksWebConsole(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                WebConsoleHelper.RedirectToWebConsole("settings/ip_whitelisting");
            });
        }

        /// <summary>
        /// A component counts as installed when GetComponentSettings returns at least one entry for
        /// its key. The six web-app flags are only ever set to true here, so a later run that finds
        /// none leaves them true, while the ADFS flag is assigned outright and can turn false.
        /// </summary>
        private void DetectInstalledComponents()
        {
            if (Connector.Instance.ApiService_Management.GetComponentSettings("iis_owa").Count > 0)
            {
                ViewModel.WebApps.OwaInstalled = true;
            }

            if (Connector.Instance.ApiService_Management.GetComponentSettings("iis_owa_ctrl_panel").Count > 0)
            {
                ViewModel.WebApps.EcpInstalled = true;
            }

            if (Connector.Instance.ApiService_Management.GetComponentSettings("iis_sharepoint").Count > 0)
            {
                ViewModel.WebApps.SharePointInstalled = true;
            }

            if (Connector.Instance.ApiService_Management.GetComponentSettings("iis_rdweb").Count > 0)
            {
                ViewModel.WebApps.RdWebInstalled = true;
            }

            if (Connector.Instance.ApiService_Management.GetComponentSettings("iis_dynamics").Count > 0)
            {
                ViewModel.WebApps.DynamicsInstalled = true;
            }

            if (Connector.Instance.ApiService_Management.GetComponentSettings("iis_rwa").Count > 0)
            {
                ViewModel.WebApps.RwaInstalled = true;
            }

            // Assigned directly, so it follows the latest detection result in both directions.
            ViewModel.ADFS.ADFSAdapterInstalled = Connector.Instance.ApiService_Management.GetComponentSettings("adfs").Count > 0;
        }
    }
}
