/*
 * Property page for one API credential set. It is built either from a username, fetching the set
 * from the service, or from a set that was just created; in that case it warns once that the
 * password is visible only now. The view model wraps the credential object and passes its dirty
 * state to the sheet's Apply button. Apply and OK both call Save, which turns on validation and
 * sends nothing when there are no changes. Otherwise Save sends the name and the two enable flags
 * from _credentials with UpdateApiCredentials and raises OnSave; OK also raises OnCloseWithOk on
 * success.
 */
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System;
using System.Windows.Forms;

namespace WELVALIA.Management.MMC.Api
{
    class ApiCredentialsPropertyPage : WpfPropertyPageFor<AuthApiCredentialsControl, AuthApiCredentialsViewModel>
    {
        public event EventHandler OnSave;
        public event EventHandler OnCloseWithOk;
        private readonly ApiConsumerSettingsPublic _credentials = null;
        private readonly bool _showWarning = false;
        
        /// <summary>
        /// The fetch runs during construction, so a service failure surfaces to whoever creates the
        /// page.
        /// </summary>
        public ApiCredentialsPropertyPage(string userName) : base(354, 378)
        {
            _credentials = Connector.Instance.ApiService_Management.GetApiCredentialsByUsername(userName);
            this.Title = "Credential Configuration";
        }

        public ApiCredentialsPropertyPage(ApiConsumerSettingsPublic apiConsumer) : base(354, 378)
        {
            _credentials = apiConsumer;
            this.Title = "Credential Configuration";
            // Only this constructor, the one used for newly created sets, turns on the one-time
            // password warning.
            _showWarning = true;

        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            ViewModel = new AuthApiCredentialsViewModel(_credentials);
            ViewModel.OnDirtyChanged += OnControlDirtyChanged;

            // The page starts clean with validation off; Save turns validation on before it checks
            // IsValid.
            ViewModel.IsDirty = false;
            ViewModel.MustValidate = false;

            if (_showWarning)
            {
                ParentSheet.ShowDialog(new MessageBoxParameters
                {
                    Text = "Password for this new account is visible only once.",
                    Caption = "Warning",
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning
                });
            }
        }

        // enable apply button when dirty is true
        private void OnControlDirtyChanged(object sender, EventArgs e)
        {
            this.Dirty = ViewModel.IsDirty;
        }

        protected override bool OnApply()
        {
            return Save();
        }

        private bool Save()
        {
            bool success = false;
            // Once turned on here, validation stays on for the rest of the page's life.
            ViewModel.MustValidate = true;
            if (ViewModel.IsValid)
            {
                // A valid but unchanged page returns true, so OK still closes the sheet without a
                // server call.
                if (ViewModel.IsDirty == false)
                {
                    // Nothing to save
                    return true;
                }

                success = false;
                // success becomes true only at the end of the lambda, so if UpdateApiCredentials
                // throws, Save returns false and the sheet stays open.
                WithErrorHandling(() =>
                {
                    Connector.Instance.ApiService_Management.UpdateApiCredentials(this._credentials.ApiUsername, new ApiConsumerSettingsUpdate
                    {
                        Name = _credentials.Name,
                        EnabledForAuthApi = _credentials.EnabledForAuthApi,
                        EnabledForManagementApi = _credentials.EnabledForManagementApi,
                    });
                    ViewModel.IsDirty = false;
                    success = true;
                    if (this.OnSave != null)
                    {
                        this.OnSave(this, new EventArgs());
                    }
                });
                return success;
            }
            // Reached only when validation fails; the message is shown and false keeps the sheet
            // open.
            this.ParentSheet.ShowDialog(new MessageBoxParameters
            {
                Text = "Unable to save your changes. Please correct the highlighted errors before trying again; more information is available by hovering over the highlighted area.",
                Caption = "Error Saving Changes",
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Warning
            });
            return false;
        }

        protected override bool OnOK()
        {
            bool success = Save();
            // OnCloseWithOk is raised only after a successful save.
            if (success == true && this.OnCloseWithOk != null)
            {
                this.OnCloseWithOk(this, new EventArgs());
            }
            return success;
        }
    }
}
