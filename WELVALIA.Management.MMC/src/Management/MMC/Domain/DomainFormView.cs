/*
 * Backs the domain page. Once the base has created the view model, it subscribes to the licence
 * and product-version events and registers Refresh as the scope node's refresh action. Refresh
 * runs on every show and every node refresh. It pulls server health, licence state and product
 * version from the connector's management API into the view model. Commands from the control come
 * back as events that re-query one part, open a web console page, show a help dialog or start the
 * product URL. Most work goes through the snap-in's WithErrorHandling, while licence timeouts get
 * their own warning dialog.
 */
using System;
using System.Diagnostics;
using WELVALIA.Management.MMC.Domain;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.DTOs;
using Microsoft.ManagementConsole.Advanced;
using NLog;

namespace WELVALIA.Management.MMC.Domain
{
    public class DomainFormView : WpfFormViewFor<DomainControl,DomainControlViewModel>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected override void OnInitialize(Microsoft.ManagementConsole.AsyncStatus status)
        {
            // Must come first: the base creates the view model, and ViewModel throws
            // InvalidOperationException until then.
            base.OnInitialize(status);

            ViewModel.License.OnWebConsole += OnLicenseWebConsole;
            ViewModel.License.OnRefresh += OnLicenseRefresh;
            ViewModel.License.OnExpiryDetailHelp += OnLicenseExpiryDetailHelp;

            ViewModel.ProductVersion.OnRefresh += OnProductVersionRefresh;
            ViewModel.ProductVersion.OnProductVersionUrlCommand += OnProductVersionUrlCommand;

            // This only takes effect when the owning scope node is a RefreshableScopeNode. It then
            // replaces any earlier action and enables the Refresh verb.
            RefreshableScopeNode.RegisterNodeRefreshActionFor(this, Refresh);
        }

        protected override void OnShow()
        {
            Refresh();
        }

        private void Refresh()
        {
            // One handler covers all three steps, so an exception in UpdateServers skips the
            // licence and version updates.
            WithErrorHandling(() =>
                {
                    UpdateServers();
                    UpdateLicenseInfo(false);
                    UpdateProductVersion();
                }
            );
        }

        /// <summary>
        /// forceUpdate goes straight to the API: false on a normal refresh, true from the licence
        /// refresh command. Only timeouts are caught here; other exceptions reach the caller's
        /// WithErrorHandling.
        /// </summary>
        private void UpdateLicenseInfo(bool forceUpdate)
        {
            try
            {
                ViewModel.License.LicenseState = Services.Connector.Connector.Instance.ApiService_Management.GetLicenseStateDetail2(forceUpdate);
                ViewModel.License.IsActivated = ViewModel.License.LicenseState.Summary != LicenseStateDetailSummary.UnlicensedOrInvalid;
            }
            catch(TimeoutException ex)
            {
                Logger.Warn(ex, "Timeout while updating subscription info.");
                SnapIn.Console.ShowDialog(new MessageBoxParameters
                {
                    Text = "The updating subscription info action is taking longer than usual; please wait a couple of minutes and navigate back to this page.",
                    Caption = "Updating subscription info action timed out",
                    Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                    Icon = System.Windows.Forms.MessageBoxIcon.Warning
                });
            }
        }

        private void UpdateServers()
        {
            ViewModel.Servers.SetServers(Services.Connector.Connector.GetServersHealth(null, null, Services.Connector.Connector.Instance.GetCurrentServerUri_OrNull()));
        }

        private void OnLicenseWebConsole(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                WebConsoleHelper.RedirectToWebConsole("settings/subscription");
            });
        }

        private void OnLicenseExpiryDetailHelp(object sender, EventArgs e)
        {
            // The sender must be the LicensingControlViewModel that raised the event; the cast
            // throws otherwise, and no error handler wraps this method.
            var viewmodel =(LicensingControlViewModel)sender;
            var messageBoxParameters = new MessageBoxParameters
                        {
                            Caption = "Expiry Date - " + viewmodel.ExpiryDetail.Message,
                            Text =  viewmodel.ExpiryDetail.SubMessage,
                            Buttons = System.Windows.Forms.MessageBoxButtons.OK
                        };
            SnapIn.Console.ShowDialog(messageBoxParameters);
        }

        private void OnLicenseRefresh(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                UpdateLicenseInfo(true);
            });
        }

        private void UpdateProductVersion()
        {
            var productVersion = Services.Connector.Connector.Instance.ApiService_Management.GetProductVersionState();
            // An empty state is logged but still stored, so the view shows it in place of the
            // previous value.
            if (productVersion.Equals(ProductVersionState.Empty))
            {
                Logger.Error("Unable to obtain product version - empty");
            }
            ViewModel.ProductVersion.ProductVersionState = productVersion;
        }

        private void OnProductVersionRefresh(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                UpdateProductVersion();
            });
        }

        /// <summary>
        /// Returns false and opens nothing when the URI fails the web console check; otherwise the
        /// shell opens it with its default handler.
        /// </summary>
        private static bool OpenUri(string uri)
        {
            if(!WebConsoleHelper.IsValidUri(uri))
            {
                return false;
            }

            Process.Start(uri);
            return true;
        }

        private void OnProductVersionUrlCommand(object sender, EventArgs e)
        {
            OpenUri(ViewModel.ProductVersion.ProductVersionState.Url);
        }
    }
}
