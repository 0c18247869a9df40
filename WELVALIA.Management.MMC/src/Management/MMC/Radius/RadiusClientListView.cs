/*
 * Lists the RADIUS clients of one server in name and IP columns, and supports adding, deleting and
 * editing them. The server's ComponentInfo arrives through ViewDescriptionTag, and its Key scopes
 * every client call. Each result node stores the client Id in its Tag, which delete and the
 * property page read back as a string. Delete, property saves and node refresh all rebuild the
 * list from the server.
 */
using System;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Connector = WELVALIA.Services.Connector.Connector;
using WindowsFormsDialogResult = System.Windows.Forms.DialogResult;
using WindowsFormsMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace WELVALIA.Management.MMC.Radius
{
  public class RadiusClientListView : WelvaliaMmcListView
  {
    private ComponentInfo _server;

    protected override void OnInitialize(AsyncStatus status)
    {
      base.OnInitialize(status);
      // This must be set before Refresh below, which reads _server.Key; RadiusServerNode puts its
      // ComponentInfo in this tag.
      _server = (ComponentInfo) ViewDescriptionTag;
      Columns[0].Title = "RADIUS Client Name";
      Columns[0].SetWidth(200);
      Columns.Add(new MmcListViewColumn("IP Address", 200));

      ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Add Client", "Add a new RADIUS Client to this Server", -1, "NewClient"));
      SelectionData.EnabledStandardVerbs = StandardVerbs.Delete | StandardVerbs.Properties;
      Refresh();

      RefreshableScopeNode.RegisterNodeRefreshActionFor(this, () => Refresh());
    }

    protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
    {
      base.OnAction(action, status);
      var tag = (string)action.Tag;
      if (tag == "NewClient")
      {
        WithErrorHandling(() =>
        {
          // The new client is added and selected locally rather than by reloading the whole list.
          var client = Connector.Instance.ApiService_Management.CreateRadiusClient(null, _server.Key);
          var resultNode = CreateResultNodeForRadiusClient(client);
          ResultNodes.Add(resultNode);
          resultNode.SendSelectionRequest(true);
        });
      }
    }

    public void Refresh()
    {
      // The list is cleared before the fetch, so if GetRadiusClients fails it is left empty rather
      // than stale.
      ResultNodes.Clear();
      WithErrorHandling(() =>
      {
        foreach (var client in Connector.Instance.ApiService_Management.GetRadiusClients(_server.Key))
        {
          var resultNode = CreateResultNodeForRadiusClient(client);
          ResultNodes.Add(resultNode);
        }
      });
    }

    private static ResultNode CreateResultNodeForRadiusClient(RadiusClientSettings client)
    {
      var resultNode = new ResultNode { DisplayName = client.ClientName, Tag = client.Id };
      // The subitem fills the second column, IP Address, added in OnInitialize.
      resultNode.SubItemDisplayNames.Add(client.ClientIp);
      return resultNode;
    }

    protected override void OnSelectionChanged(SyncStatus status)
    {
      var selectionCount = SelectedNodes.Count;
      if (selectionCount == 0)
      {
        SelectionData.Clear();
        SelectionData.ActionsPaneItems.Clear();
      }
      else
      {
        // Only the first selected node becomes the selection object, and the flag marks a multiple
        // selection. Action items are cleared in both branches, so no selection-specific actions
        // appear.
        SelectionData.Update(SelectedNodes[0], (selectionCount > 1), null, null);
        SelectionData.ActionsPaneItems.Clear();
      }
    }

    protected override void OnDelete(SyncStatus status)
    {
      // Only the selection object, the first selected node, is deleted, even when several nodes
      // are selected.
      var clientId = (string) ((ResultNode) SelectionData.SelectionObject).Tag;
      string clientName = null;
      var success = false;
      WithErrorHandling(() =>
      {
        clientName = Connector.Instance.ApiService_Management.GetRadiusClientById(clientId, _server.Key).ClientName;
        success = true;
      });
      // success is set only after the name lookup returns, so a failed lookup ends the delete
      // before the user is asked.
      if (!success)
      {
        return;
      }
      var messageBoxParameters = new MessageBoxParameters
      {
        Caption = "Confirm Delete",
        Text = "Are you sure you want to delete \"" + clientName + "\"?",
        Buttons = WindowsFormsMessageBoxButtons.YesNo
      };

      var dialogResult = SnapIn.Console.ShowDialog(messageBoxParameters);
      if (dialogResult == WindowsFormsDialogResult.Yes)
      {
        WithErrorHandling(() =>
        {
          Connector.Instance.ApiService_Management.DeleteRadiusClient(clientId, _server.Key);
        });
        // The list is reloaded whether or not the delete call completed.
        Refresh();
      }
    }

    protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
    {
      // The property page is built from SelectionData's object, so an empty selection is treated
      // as an error.
      if (SelectedNodes.Count == 0)
      {
        throw new Exception("there should be at least one selection");
      }
      
      WithErrorHandling_DialogOnly(() =>
      {
        string systemName = (string)((ResultNode)SelectionData.SelectionObject).Tag;
        var page = new RadiusClientPropertyPage(systemName, _server.Key);
        // Saving the page reloads this list so that a changed name or IP shows up.
        page.OnSave += OnPropertySheetSave;
        propertyPageCollection.Add(page);

      });
    }

    public void OnPropertySheetSave(object sender, EventArgs e)
    {
      Refresh();
    }
  }
}
