/*
 * Shows the hard tokens returned by the management API service as rows in an MMC report list, and
 * sends revoke, resynchronize, delete and import requests back to that service. Refresh rebuilds
 * the result nodes and a dictionary keyed by serial number together. A selection change looks up
 * the chosen token in that dictionary and stores it in _currentHardToken, which the revoke,
 * resync, delete and property-page paths all read. Requests can come from the actions pane or from
 * property page buttons, and each path passes in the ShowDialog function that its messages should
 * use. Revoke, delete and import reload the list afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

using WELVALIA.Management.MMC.WpfInterop;

using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Connector;

namespace WELVALIA.Management.MMC.HardTokens
{
    internal class HardTokenListView : WelvaliaMmcListView
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These tags are compared against action.Tag to pick a handler. The import tag sits on the
        /// view-wide actions pane, and the other two sit on the per-selection pane.
        /// </summary>
        private const string RevokeActionTag = "Revoke";
        private const string ResyncActionTag = "Resynchronize";
        private const string ImportActionTag = "Import";

        /// <summary>
        /// Maps serial number to token for the rows shown now. Refresh clears and refills it in
        /// step with ResultNodes. If the service returns a serial number twice, Dictionary.Add
        /// throws, the exception leaves the loop inside WithErrorHandling, and the remaining tokens
        /// are not listed.
        /// </summary>
        private Dictionary<string, HardToken> _hardTokenDictionary;
        /// <summary>
        /// Set in OnSelectionChanged from the first selected node. It is null when the lookup
        /// fails, and it keeps its old value when the selection becomes empty.
        /// </summary>
        private HardToken _currentHardToken;

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            // Must exist before the Refresh call below, because Refresh clears it.
            _hardTokenDictionary = new Dictionary<string, HardToken>();

            // column layout
            Columns[0].Title = "Serial Number";
            Columns[0].SetWidth(100);

            // The order of these columns must match the order of SubItemDisplayNames in Refresh:
            // start, expiry, assigned, issuer, manufacturer.
            Columns.Add(new MmcListViewColumn("Start Date"));
            Columns.Add(new MmcListViewColumn("Expiry Date"));
            Columns.Add(new MmcListViewColumn("Assigned"));
            Columns.Add(new MmcListViewColumn("Issuer", 100));
            Columns.Add(new MmcListViewColumn("Manufacturer", 100));

            Mode = MmcListViewMode.Report;

            // Configure some selection verbs:
            SelectionData.EnabledStandardVerbs =
                StandardVerbs.Delete |
                StandardVerbs.Properties |
                StandardVerbs.Refresh;

            // A view-level action, shown whether or not a row is selected, and handled in
            // OnAction.
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Import Tokens", "Import Tokens", -1, ImportActionTag));

            // Setup the results pane items
            Refresh();

            // Register refresh action once
            RefreshableScopeNode.RegisterNodeRefreshActionFor(this, Refresh);
        }

        public void Refresh()
        {
            // Both are cleared before the fetch, so a failed service call leaves an empty list.
            ResultNodes.Clear();
            _hardTokenDictionary.Clear();

            WithErrorHandling(() =>
            {
                var hardTokens = Connector.Instance.ApiService_Management.GetHardTokens();

                Logger.Trace("Hard tokens returned: " + hardTokens.Count);

                foreach (var hardToken in hardTokens)
                {
                    var node = new ResultNode
                    {
                        DisplayName = hardToken.SerialNumber,
                        Tag = hardToken.SerialNumber
                    };

                    // UTC-or-unspecified dates are converted to local time and then shown as short
                    // dates in the current culture format.
                    node.SubItemDisplayNames.Add(hardToken.StartDate.ToLocalTime().ToShortDateString());
                    node.SubItemDisplayNames.Add(hardToken.ExpiryDate.ToLocalTime().ToShortDateString());
                    // Any non-empty user GUID counts as assigned, while a null or empty GUID shows
                    // "No".
                    node.SubItemDisplayNames.Add(string.IsNullOrEmpty(hardToken.AssignedUserGuid) ? "No" : "Yes");
                    node.SubItemDisplayNames.Add(hardToken.Issuer ?? string.Empty);
                    node.SubItemDisplayNames.Add(hardToken.Manufacturer ?? string.Empty);

                    ResultNodes.Add(node);
                    // The serial number is also the node's DisplayName, which OnSelectionChanged
                    // uses as the key for this lookup.
                    _hardTokenDictionary.Add(hardToken.SerialNumber, hardToken);
                }
            });
        }

        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            // The page shows _currentHardToken, the token behind the first selected row. Its
            // buttons are wired to the same revoke and resync code that the actions pane uses.
            WithErrorHandling_DialogOnly(() =>
            {
                var propertyPage = new HardTokenPropertyPage(_currentHardToken);

                propertyPage.OnRevoke += OnRevoke;
                propertyPage.OnResync += OnResync;

                propertyPageCollection.Add(propertyPage);
            });
        }

        protected override void OnSelectionChanged(SyncStatus status)
        {
            var selectionCount = SelectedNodes.Count;

            // With nothing selected, the per-selection actions disappear from the pane.
            if (selectionCount == 0)
            {
                SelectionData.Clear();
                SelectionData.ActionsPaneItems.Clear();

                return;
            }

            // create shared data
            SelectionData.Update(SelectedNodes[0], selectionCount > 1, (Guid[])null, (WritableSharedData)null);

            // Cleared before adding, so repeated selection changes do not pile up duplicate
            // actions.
            SelectionData.ActionsPaneItems.Clear();

            SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Revoke Token", "Revoke this token", -1, RevokeActionTag));
            SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Resynchronize Token", "Resynchronize this token", -1, ResyncActionTag));

            // When several rows are selected, SelectedNodes[0] is the selection object, so only
            // that first token is acted on.
            var serialNumber = ((ResultNode)SelectionData.SelectionObject).DisplayName;
            _hardTokenDictionary.TryGetValue(serialNumber, out _currentHardToken);
        }

        protected override void OnSelectionAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            var actionType = (string)action.Tag;

            if (actionType == RevokeActionTag)
            {
                // Actions from the pane show their messages through the console.
                RevokeToken(SnapIn.Console.ShowDialog);
            }
            else if (actionType == ResyncActionTag)
            {
                ResyncToken(SnapIn.Console.ShowDialog);
            }
        }

        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            base.OnAction(action, status);

            var actionType = (string)action.Tag;
            if (actionType == ImportActionTag)
            {
                ImportTokens();
            }
        }

        /// <summary>
        /// Uses _currentHardToken and makes the same DeleteHardToken call on both branches. Only
        /// the wording of the confirmation differs.
        /// </summary>
        protected override void OnDelete(SyncStatus status)
        {
            //if the hard token is assigned, confirm that they want to revoke it first on the same confirmation
            if (!string.IsNullOrEmpty(_currentHardToken.AssignedUserGuid))
            {
                if (ConfirmRevokeThenDelete())
                {
                    // Refresh runs after the call whether it succeeded or not.
                    WithErrorHandling(() => Connector.Instance.ApiService_Management.DeleteHardToken(_currentHardToken.SerialNumber));

                    Refresh();
                }
            }
            else if (ConfirmAction("delete", _currentHardToken.SerialNumber, SnapIn.Console.ShowDialog))
            {
                WithErrorHandling(() => Connector.Instance.ApiService_Management.DeleteHardToken(_currentHardToken.SerialNumber));

                Refresh();
            }
        } // Delete

        private void OnResync(object sender, EventArgs e)
        {
            Logger.Trace("Resync called from Property Page");

            var propertyPage = (HardTokenPropertyPage)sender;
            // Passes the property sheet's ShowDialog so the messages appear over the open sheet
            // and not over the console.
            ResyncToken(propertyPage.ParentSheet.ShowDialog);
        }

        private void OnRevoke(object sender, EventArgs e)
        {
            Logger.Trace("Revoke called from Property Page");

            var propertyPage = (HardTokenPropertyPage)sender;
            RevokeToken(propertyPage.ParentSheet.ShowDialog);
        }

        private void ImportTokens()
        {
            // A new form is built for each import, and its view model starts empty.
            var importForm = new ImportHardTokensForm(SnapIn);

            WithErrorHandling(() =>
            {
                importForm.ShowDialog();
            });

            // The list reloads however the dialog was closed.
            Refresh();
        }

        private void ResyncToken(Func<MessageBoxParameters, DialogResult> showDialog)
        {
            // TOTP tokens get only a notice here, and the resync form opens only for other token
            // types.
            if (_currentHardToken.HardTokenType == TokenTypes.TOTP)
            {
                var message = new MessageBoxParameters
                {
                    Caption = "Resynchronize Token",
                    Text = "Please use Web Console for time-based hard token operations.",
                    Buttons = MessageBoxButtons.OK,
                };
                showDialog(message);

                return;
            }

            var form = new HardTokenResyncForm(SnapIn, _currentHardToken.SerialNumber);
            // If ShowDialog does not return normally, result stays None. None is neither OK nor
            // Cancel, so the "Something went wrong" message follows.
            DialogResult result = DialogResult.None;

            WithErrorHandling(() =>
            {
                result = form.ShowDialog();
            });

            if (result == DialogResult.OK)
            {
                var message = new MessageBoxParameters
                {
                    Caption = "Resynchronize Token",
                    Text = "Hard token successfully resynchronized",
                    Buttons = MessageBoxButtons.OK,
                };
                // The success and failure messages go through the console, not through the
                // showDialog passed in. Only the TOTP notice above uses that.
                SnapIn.Console.ShowDialog(message);
            }
            else if (result != DialogResult.Cancel)
            {
                var message = new MessageBoxParameters
                {
                    Caption = "Resynchronize Token",
                    Text = "Something went wrong, please try again.",
                    Buttons = MessageBoxButtons.OK,
                };

                SnapIn.Console.ShowDialog(message);
            }
        }
        
        private void RevokeToken(Func<MessageBoxParameters, DialogResult> showDialog)
        {
            // A null token means the selection lookup failed, and in that case nothing happens and
            // no message is shown.
            if (_currentHardToken != null && ConfirmAction("revoke", _currentHardToken.SerialNumber, showDialog))
            {
                // Passing showDialog lets errors appear over the same window as the confirmation.
                WithErrorHandling(() => Connector.Instance.ApiService_Management.RevokeHardToken(_currentHardToken.SerialNumber), showDialog);

                // Refresh runs even if the revoke call failed.
                Refresh();
            }
        }

        /// <summary>
        /// Builds a Yes/No prompt, for example "revoke" and "A1" give the caption "Confirm revoke"
        /// and the text: Are you sure you want to revoke "A1"? It returns true only for Yes. No or
        /// closing the box gives false.
        /// </summary>
        private bool ConfirmAction(string actionType, string serialNumber, Func<MessageBoxParameters, DialogResult> showDialog)
        {
            var message = new MessageBoxParameters()
            {
                Caption = "Confirm " + actionType,
                Text = "Are you sure you want to " + actionType + " \"" + serialNumber + "\"?",
                Buttons = MessageBoxButtons.YesNo
            };

            var result = showDialog(message);
            if (result == DialogResult.Yes)
                return true;

            return false;
        }

        /// <summary>
        /// Always shown through the console and true only for Yes. After it, this code makes only
        /// the DeleteHardToken call, with no separate revoke call.
        /// </summary>
        private bool ConfirmRevokeThenDelete()
        {
            var message = new MessageBoxParameters
            {
                Caption = "Confirm delete",
                Text = "This token is assigned to a user and will be revoked before deleted. Do you wish to continue?",
                Buttons = MessageBoxButtons.YesNo
            };
            var result = SnapIn.Console.ShowDialog(message);
            if (result == DialogResult.Yes)
                return true;

            return false;
        }
    }
}
