/*
 * A WinForms window that hosts a WPF ComputerListControl listing the registered components of one
 * type, with Enabled and AllowNon2FaUsers flags per machine. LoadMachines fills the view model
 * from GetComponentSettings; the allow-non-2FA option is shown only for "windows_login", "rdp" and
 * "adfs". Save sends the edited list back with SetComponentSettings, then unregisters each
 * component that exists on the server but is missing from the edited list. Cancel reloads the
 * list. For "iis_owa_ctrl_panel", saving while any component is disabled first asks the user to
 * confirm.
 */
using WELVALIA.Management.MMC.Properties;
using WELVALIA.Management.MMC.UI;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Action = System.Action;

namespace WELVALIA.Management.MMC.Computers
{
    public class ComputersForm : Form
    {   
        /// <summary>
        /// Shared between the WPF control, as its DataContext, and the save and cancel handlers.
        /// </summary>
        private readonly MachineListViewModel _viewModel = new MachineListViewModel();
        private ManagementSnapIn _snapIn;
        private ElementHost _elementHost;
        private ComputerListControl _computerListControl;
        private string _title;
        private string _componentType;

        public ComputersForm(ManagementSnapIn SnapIn, string Title, string componentType)
        {
            Logger.Trace("Creating ComputersForm...");

            _componentType = componentType;
            _snapIn = SnapIn;
            _title = Title;

            InitializeComponent();

            // Set after InitializeComponent because the control is created there.
            _computerListControl.ListName.Text = _title;

            _viewModel.OnSave += OnSave;
            _viewModel.OnCancel += OnCancel;
            _computerListControl.DataContext = _viewModel;

            CenterToScreen();
            // Loads synchronously in the constructor; unlike Cancel, this call is not wrapped in
            // WithErrorHandling, so a service error propagates out of the constructor.
            LoadMachines();
        }

        private void LoadMachines()
        {
            using(new WaitCursor())
            {
                bool shouldShowAllow2FaUsersNonSyncedOption = false;
                Logger.Debug("LoadMachines() entered");
                List<ComputerData> list = new List<ComputerData>();
                List<ComponentInfoWithSettings> componentsWSettings = Connector.Instance.ApiService_Management.GetComponentSettings(_componentType);

                foreach (ComponentInfoWithSettings compo in componentsWSettings)
                {
                    // Enabled and AllowNon2FaUsers must both be set on each component, because
                    // reading Value of an empty one throws.
                    list.Add(new ComputerData()
                    {
                        SettingsKey = compo.Info.Key,
                        MachineName = compo.Info.Name,
                        Enabled = compo.Settings.Enabled.Value,
                        AllowNon2FaUsers = compo.Settings.AllowNon2FaUsers.Value,
                    });
                }

                // These three component types are the only ones that show the allow-non-2FA
                // option.
                if (_componentType == "windows_login")
                {
                    shouldShowAllow2FaUsersNonSyncedOption = true;
                }

                if (_componentType == "rdp")
                {
                    shouldShowAllow2FaUsersNonSyncedOption = true;
                }

                if (_componentType == "adfs")
                {
                    shouldShowAllow2FaUsersNonSyncedOption = true;
                }

                _viewModel.Load(list, shouldShowAllow2FaUsersNonSyncedOption);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            Size size = this.ClientSize;
            // The hosted control is kept 15 pixels shorter than the client area; for example, a
            // 404×380 client area gives a 404×365 host.
            size.Height = size.Height - 15;
            this._elementHost.Size = size;
        }

        private void InitializeComponent()
        {
            _computerListControl = new WELVALIA.Management.MMC.UI.Controls.ComputerListControl();
            _elementHost = new ElementHost();
            this.SuspendLayout();

            //
            // _elementHost
            //
            _elementHost.TabIndex = 0;
            _elementHost.Name = "_elementHost";
            _elementHost.Text = "_elementHost";
            _elementHost.Child = _computerListControl;

            //
            // ComputersForm
            //
            this.Icon = Resources.ALRILIX_ICON;
            this.ClientSize = new System.Drawing.Size(404, 380);
            this.Controls.Add(_elementHost);
            this.MinimumSize = new Size(this.ClientSize.Width, 300);
            this.Name = "ComputersForm";
            this.Text = "Computer list";
            this.SizeGripStyle = SizeGripStyle.Show;
            this.ResumeLayout(false);
            
        }

        private void OnSave(object sender, EventArgs eventArgs)
        {
            if (_componentType == "iis_owa_ctrl_panel")
            {
                // Any disabled row triggers the confirmation; answering No returns before anything
                // is saved, so the edits and the dirty flag remain.
                if (_viewModel.GetComputers().Any(c => c.Enabled == false))
                {
                    string message = "Some ECP components are not enabled. Enabling OWA components but leaving ECP unprotected may grant an attacker access to a user's mailbox settings without requiring 2FA. Are you sure you wish to proceed?";
                    var drResult = _snapIn.Console.ShowDialog(new MessageBoxParameters
                    {
                        Text = message,
                        Caption = "Dangerous Configuration Detected",
                        Buttons = MessageBoxButtons.YesNo,
                        Icon = MessageBoxIcon.Exclamation,
                    });
                    if (drResult == DialogResult.No)
                    {
                        return;
                    }
                }
            }

            using(new WaitCursor())
            {
                Logger.Debug("OnSave() entered");
                WithErrorHandling(delegate()
                {
                    // save enabled info
                    List<ComputerData> computersData = _viewModel.GetComputers();

                    //load all origin components
                    List<ComponentInfoWithSettings> origComponentsWSettings = Connector.Instance.ApiService_Management.GetComponentSettings(_componentType);

                    //update all components
                    List<ComponentWithSettings> baseComponentsList = new List<ComponentWithSettings>();
                    foreach (ComputerData cd in computersData)
                    {
                        // Each row is sent with only its key and its two flags.
                        ComponentWithSettings baseComponent = new ComponentWithSettings();
                        baseComponent.Info = new ComponentInfo_KeyOnly();
                        baseComponent.Info.Key = cd.SettingsKey;

                        baseComponent.Settings = new ComponentSettings();
                        baseComponent.Settings.Enabled = cd.Enabled;
                        baseComponent.Settings.AllowNon2FaUsers = cd.AllowNon2FaUsers;        
                        baseComponentsList.Add(baseComponent);

                    }
                    Connector.Instance.ApiService_Management.SetComponentSettings(_componentType, baseComponentsList);

                    HashSet<string> changedAdapters = new HashSet<string>();
                    // A key on the server that is missing from the edited list is unregistered.
                    // For example, original keys A, B and C with edited rows A and C unregister B.
                    // This runs after the settings are saved.
                    foreach (ComponentInfoWithSettings origComponent in origComponentsWSettings)
                    {
                        if (!computersData.Any(x => x.SettingsKey == origComponent.Info.Key))
                        {
                            changedAdapters.Add(origComponent.Info.Key);
                        }
                    }
                    // The HashSet ensures each key is unregistered at most once.
                    foreach (string changedAdapter in changedAdapters)
                    {
                        Connector.Instance.ApiService_Management.UnregisterComponentByKey(_componentType, changedAdapter);
                    }

                    // mark dirty false
                    _viewModel.IsDirty = false;
                });
            }
        }

        private void OnCancel(object sender, EventArgs eventArgs)
        {
            WithErrorHandling(delegate()
            {
                LoadMachines();
            });
        }

        private void WithErrorHandling(Action f)
        {
            // Errors are shown as console dialogs.
            _snapIn.WithErrorHandling( f, _snapIn.Console.ShowDialog, false );
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();        

    }
}
