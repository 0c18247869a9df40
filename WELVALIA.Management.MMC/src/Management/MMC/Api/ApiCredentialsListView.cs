/*
 * Lists API credential sets in a console result view, one node per set. Each node shows the set's
 * name and carries its API username as both tag and sub-item. The Add action creates a set, stores
 * it in _credentials and selects its node. The selection change then opens the property sheet, and
 * OnAddPropertyPages builds the page from the stored object and clears it. Delete asks for
 * confirmation and calls the service by username. A property-page save, a delete and a node
 * refresh all rebuild the list through Refresh.
 */
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Security.Principal;
using WELVALIA.Services.Shared.Statistics.Mmc;

namespace WELVALIA.Management.MMC.Api
{
    class ApiCredentialsListView : WelvaliaMmcListView
    {

        /// <summary>
        /// Holds a newly created credential set from the Add action until its property page is
        /// built; while it is non-null, the next property sheet is for that new set.
        /// </summary>
        private ApiConsumerSettingsPublic _credentials;
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // Column 0 shows the set name; Refresh adds the API username as a sub-item.
            Columns[0].Title = "API Credential Set Name";
            Columns[0].SetWidth(200);

            this.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Add Credentials", "Add a new set of credentials to the API", -1, "NewCredentials"));

            // Enables the standard Delete and Properties verbs, which lead to OnDelete and
            // OnAddPropertyPages.
            this.SelectionData.EnabledStandardVerbs = StandardVerbs.Delete | StandardVerbs.Properties;

            // Loads the list at once, then registers Refresh so that a node refresh reloads it.
            Refresh();
            RefreshableScopeNode.RegisterNodeRefreshActionFor(this, () => Refresh());
        }

        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            base.OnAction(action, status);
            string tag = (string)action.Tag;

            if (tag == "NewCredentials")
            {
                WithErrorHandling( () =>
                {
                    List<ApiConsumerSettingsPublic> existingCredentials = Connector.Instance.ApiService_Management.GetApiCredentials();
                    // Builds the default name from "New Credentials" and the names already in use.
                    string username = NameGenerator.Generate("New Credentials", existingCredentials.Select(c => c.Name));

                    ApiConsumerSettingsPublic credential = Connector.Instance.ApiService_Management.CreateApiCredentials(username, false, false);
                    // Kept so the property page is built from the object returned at creation, not
                    // fetched again by username.
                    _credentials = credential;

                    Microsoft.ManagementConsole.ResultNode resultNode = new Microsoft.ManagementConsole.ResultNode()
                    {
                        DisplayName = credential.Name,
                        Tag = credential.ApiUsername
                    };
                    ResultNodes.Add(resultNode);
                    // Selecting the new node triggers OnSelectionChanged, which opens the property
                    // sheet because _credentials is set.
                    resultNode.SendSelectionRequest(true);
                });
            }
        }

        protected override void OnSelectionAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            string tag = (string)action.Tag;

            if (tag == "Properties")
            {
                base.SelectionData.ShowPropertySheet("Account Properties");
            }
        }

        protected override void OnSelectionChanged(SyncStatus status)
        {
            int selectedItems = base.SelectedNodes.Count;

            // With nothing selected, the selection data and its actions are cleared. Otherwise the
            // first selected node drives the selection, with the multi-select flag set when more
            // than one node is chosen.
            if (selectedItems == 0)
            {
                base.SelectionData.Clear();
                base.SelectionData.ActionsPaneItems.Clear();
            }
            else
            {
                base.SelectionData.Update(base.SelectedNodes[0], selectedItems > 1);
                base.SelectionData.ActionsPaneItems.Clear();

                // True only right after an Add; for ordinary selections the sheet is opened
                // through the Properties verb.
                if (_credentials != null)
                {
                    base.SelectionData.ShowPropertySheet("Account Properties");
                }
            }
        }
        protected override void OnDelete(SyncStatus status)
        {
            // The tag holds the API username that the delete call needs; the display name is used
            // only in the prompt.
            string userName = (string)((Node)(ResultNode)base.SelectionData.SelectionObject).Tag;

            string selectedNodeName = ((Node)(ResultNode)base.SelectionData.SelectionObject).DisplayName;

            MessageBoxParameters parameters = new MessageBoxParameters()
            {
                Caption = "Confirm Delete",
                Text = "Are you sure you want to delete \"" + selectedNodeName + "\" ?",
                Buttons = MessageBoxButtons.YesNo
            };
            DialogResult answer = SnapIn.Console.ShowDialog(parameters);
            if( answer == DialogResult.Yes )
            {
                WithErrorHandling( () => Connector.Instance.ApiService_Management.DeleteApiCredentials( userName ) );
            }
            // Runs whatever the answer was, and also after a failed delete.
            Refresh();
        }

        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            // This check runs outside the error-handling wrapper, so its exception is not shown
            // through the console dialog.
            if (base.SelectedNodes.Count == 0)
            {
                throw new Exception("there should be at least one selection");
            }
            
            WithErrorHandling_DialogOnly( () =>
            {
                ApiCredentialsPropertyPage page;
                
                // _credentials is used once and cleared here, so later property sheets load the
                // selected set by its username.
                if (_credentials != null)
                {
                    page = new ApiCredentialsPropertyPage(_credentials);
                    _credentials = null;
                }
                else
                {
                    string userName = (string)((Node)(ResultNode)base.SelectionData.SelectionObject).Tag;
                    page = new ApiCredentialsPropertyPage(userName);
                }
                
                // A successful Apply or OK then reloads the list.
                page.OnSave += new EventHandler(OnPropertySheetSave);
                propertyPageCollection.Add((PropertyPage)page);
            } );
        }
        public void OnPropertySheetSave(object sender, EventArgs e)
        {
            Refresh();
        }

        public void Refresh()
        {
            // The list is cleared before the fetch, so it stays empty if GetApiCredentials fails.
            ResultNodes.Clear();
            WithErrorHandling(() =>
            {
                
                IList<ApiConsumerSettingsPublic> credentialsList = Connector.Instance.ApiService_Management.GetApiCredentials();
                foreach (ApiConsumerSettingsPublic credential in credentialsList)
                {
                    var node = new Microsoft.ManagementConsole.ResultNode()
                    {
                        DisplayName = credential.Name,
                        Tag = credential.ApiUsername
                    };
                    node.SubItemDisplayNames.Add(credential.ApiUsername);
                    ResultNodes.Add(node);
                }
            });
        }
    }
}
