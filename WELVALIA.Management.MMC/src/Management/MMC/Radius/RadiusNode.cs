/*
 * Builds the RADIUS part of the console tree: a root node and one child per registered RADIUS
 * server component. The root fills its children from the server's "radius" component settings at
 * construction and on refresh. Each server node hands its ComponentInfo to the client list view
 * through the view description tag. Deleting a server node asks the parent to reload afterwards.
 */
using System;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Shared.Statistics.Mmc;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Connector = WELVALIA.Services.Connector.Connector;
using WindowsFormsDialogResult = System.Windows.Forms.DialogResult;
using WindowsFormsMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using WindowsFormsMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace WELVALIA.Management.MMC.Radius
{
  class RadiusNode : WelvaliaScopeNode, IRefreshableScopeNode
  {
    public RadiusNode()
    {
      // Only the first RadiusNode is registered under MmcTabs.Radius; later instances are not
      // added to the map.
      if (!SnapIn.ScopeNodeMap.ContainsKey(MmcTabs.Radius))
      {
        SnapIn.ScopeNodeMap.Add(MmcTabs.Radius, this);
      }
      base.DisplayName = "RADIUS Connector";
      EnabledStandardVerbs = StandardVerbs.Refresh;
      ViewDescriptions.Add(new MmcListViewDescription
      {
        DisplayName = "RADIUS Servers", 
        ViewType = typeof(RadiusServerListView), 
        Options = MmcListViewOptions.ExcludeScopeNodes
      });
      // This is called from the constructor, so building the node already contacts the server.
      LoadServers();
    }

    protected override void OnRefresh(AsyncStatus status)
    {
      Refresh();
      status.Complete("Loaded servers", true);
    }

    private void LoadServers()
    {
      // Children are cleared before the fetch, so a failed fetch leaves no server nodes.
      Children.Clear();
      WithErrorHandling(() =>
      {
        foreach (var wfServer in Connector.Instance.ApiService_Management.GetComponentSettings("radius"))
        {
          Children.Add(new RadiusServerNode(wfServer.Info));
        }
      });
    }

    public void Refresh()
    {
      LoadServers();
    }
  }

  class RadiusServerNode : RefreshableScopeNode
  { 
    private readonly string _serverSettingsKey;
    private readonly string _serverHostName;

    public RadiusServerNode(ComponentInfo serverComponentInfo) : base(true)
    {
      ViewDescriptions.Add(new MmcListViewDescription
      {
        DisplayName = "RADIUS Clients",
        ViewType = typeof(RadiusClientListView),
        Tag = serverComponentInfo, 
        Options = MmcListViewOptions.ExcludeScopeNodes
      });

      DisplayName = serverComponentInfo.Name;
      // Key scopes client lookups and unregistering, while Name is only shown to the user.
      _serverSettingsKey = serverComponentInfo.Key;
      _serverHostName = serverComponentInfo.Name;
      EnabledStandardVerbs = StandardVerbs.Delete;
    }

    protected override void OnDelete(SyncStatus status)
    {
      var hasClients = false;
      var success = false;
      WithErrorHandling(() =>
      {
        // success is set only after the count returns, so if the check fails the delete stops with
        // no prompt here.
        hasClients = Connector.Instance.ApiService_Management.GetRadiusClients(_serverSettingsKey).Count > 0;
        success = true;
      });
      if (!success)
      {
        return;
      }

      // A server that still has clients is not deleted; the user is told to remove the clients
      // first.
      if (hasClients)
      {
        var messageParams = new MessageBoxParameters
        {
          Caption = "Delete RADIUS Server",
          Text = "In order to delete the RADIUS server \"" + _serverHostName + "\" you have to delete all its clients first.",
          Buttons = WindowsFormsMessageBoxButtons.OK,
          Icon = WindowsFormsMessageBoxIcon.Information
        };
        SnapIn.Console.ShowDialog(messageParams);
      }
      else
      {
        var messageParams = new MessageBoxParameters
        {
          Caption = "RADIUS Server must first be uninstalled",
          Text = "The RADIUS server \"" + _serverHostName + "\" must be uninstalled before deletion. Are you sure you want to delete the server \"" + _serverHostName + "\"?",
          Buttons = WindowsFormsMessageBoxButtons.YesNo,
          Icon = WindowsFormsMessageBoxIcon.Warning
        };

        var dialogResult = SnapIn.Console.ShowDialog(messageParams);
        if (dialogResult == WindowsFormsDialogResult.Yes)
        {
          WithErrorHandling(() =>
          {
            // This unregisters the server component, and the parent is reloaded afterwards whether
            // or not the call completed.
            Connector.Instance.ApiService_Management.UnregisterComponentByKey("radius", _serverSettingsKey);
          });
          (Parent as IRefreshableScopeNode)?.Refresh();
        }
      }
    }
  }
}
