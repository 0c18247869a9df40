/*
 * Runs the root view. Initialization wires the view model's manage and log-folder events and the
 * snap-in's root refresh request, then creates the child nodes. When endpoint security is on, it
 * also requires the current user to pass the IsAlrilixAdmin check. Whenever the view is shown or a
 * root refresh is requested, the snap-in's state is copied into the view model.
 */
using System;
using System.Windows.Forms;
using WELVALIA.Management.MMC.Computers;
using WELVALIA.Management.MMC.Domain;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Connector;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using WELVALIA.Utilities.Logging;
using WELVALIA.Utilities.Network;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Shared.Statistics.Mmc;

namespace WELVALIA.Management.MMC.Root
{
    public class RootFormView : WpfFormViewFor<RootControl, RootControlViewModel>
    {
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);

            SnapIn.OnRootRefreshRequest += OnRefreshRequest;
            ViewModel.OnStartManaging += (sender, args) =>
                {
                    SelectScopeNode(SnapIn.ScopeNodeMap[MmcTabs.Domain]);
                };

            ViewModel.OnOpenLogFolder += (sender, args) =>
            {
                WelvaliaLoggingConfiguration.OpenLoggingFolderInWindowsExplorer();
            };

            // Child nodes are created before the permission check, so they exist even if the check
            // fails.
            SnapIn.CreateSubNodes();

            SnapIn.WithErrorHandling(() => 
            {
                if (BindingConfig.EnableEndpointSecurity)
                {
                    bool isAdmin = false;

                    try
                    {
                        // A failure of the check itself is rethrown as a fatal client exception,
                        // like a plain denial but with its own message.
                        isAdmin = new CurrentUserCheck().IsAlrilixAdmin();
                    }
                    catch
                    {
                        throw new WelvaliaFatalClientException("Unable to check permissions.");
                    }

                    if (!isAdmin)
                    {
                        throw new WelvaliaFatalClientException("Access denied.");
                    }
                }
            }, 
            buttonClickAction: (p) => { return DialogResult.OK; });
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Pushes the current state on every show, not only when a refresh request arrives.
            OnRefreshRequest(this, new EventArgs());
        }

        private void OnRefreshRequest(object sender, EventArgs e)
        {
            // States other than Running and HasError leave the view model unchanged.
            switch (SnapIn.State)
            {
                case ManagementSnapIn.States.Running:
                    ViewModel.SetRunning();
                    break;

                case ManagementSnapIn.States.HasError:
                    ViewModel.SetError(SnapIn.ErrorMessage, SnapIn.ErrorException);
                    break;
            }
        }
    }
}
