/*
 * Hosts the Remote Desktop page: after base initialisation it subscribes to the computers panel's
 * show request and answers it with a modal dialog listing machines that have the "rdp" component,
 * with any error caught by WithErrorHandling.
 */
using System;
using WELVALIA.Management.MMC.Computers;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.WpfInterop;
using NLog;
using Microsoft.ManagementConsole;
using WinForms = System.Windows.Forms;
using WELVALIA.Services.Shared.Statistics.Mmc;

namespace WELVALIA.Management.MMC.RemoteDesktop
{
    /// <summary>
    /// Remote Desktop page; its only action opens the list of machines with the "rdp" component.
    /// </summary>
    class RemoteDesktopFormView : WpfFormViewFor<RemoteDesktopControl, RemoteDesktopControlViewModel>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected override void OnInitialize(AsyncStatus status)
        {
            Logger.Debug("Initialising Remote Desktop settings form...");

            base.OnInitialize(status);

            ViewModel.Computers.OnShowComputers += OnShowComputers;
        }

        public void OnShowComputers(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                // The "rdp" key must match the key SettingsFormView reads and saves for the Remote
                // Desktop trusted-network switch.
                var form = new Computers.ComputersForm(SnapIn, "Remote Desktop Machines", "rdp");
                form.ShowDialog();
            });
        }
    }
}
