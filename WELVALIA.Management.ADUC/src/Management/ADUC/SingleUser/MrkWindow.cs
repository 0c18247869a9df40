/*
 * Dialog that fetches a master recovery key for one user. The chosen component decides which
 * machines are listed. The button asks the management API for the key of the selected component
 * and machine. Component-type settings come from the server and are matched by key to decide
 * whether machines are shown and how the button is labelled.
 */
using System;
using System.Windows.Forms;
using NLog;
using WELVALIA.Services.Connector;
using WELVALIA.Management.ADUC.Tools;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Linq;

namespace WELVALIA.Management.ADUC.SingleUser
{
	public partial class MrkWindow : Form
	{
		static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		MrkWindowData _data;
		BackgroundUsersConversion.UserAndRealm _user;
		System.Collections.Generic.List<ComponentTypeInfoWithSettings> componentTypes;

		public MrkWindow(BackgroundUsersConversion.UserAndRealm user)
		{
			// Both lookups must come before FillComponentsBox. Setting its SelectedIndex fires
			// componentsBox_SelectedIndexChanged, which reads _data and componentTypes.
			componentTypes = Connector.Instance.ApiService_Management.GetComponentTypeSettings(null);
			_user = user;
			_data = MrkWindowDataLoader.Load(user.Realm.Type == "system");
			InitializeComponent();
			FormBorderStyle = FormBorderStyle.FixedSingle;
			FillComponentsBox();
		}

		void FillComponentsBox()
		{
			componentsBox.Items.Clear();
			foreach (var component in _data.Components)
			{
				componentsBox.Items.Add(component.Name);
			}
			// Assumes at least one component; selecting index 0 triggers the handler that fills
			// the machine list and button text.
			componentsBox.SelectedIndex = 0;
		}

		void FillMachinesBox()
		{
			machinesBox.Items.Clear();
			var component = _data.Components[componentsBox.SelectedIndex];
			foreach (var machine in component.Machines)
			{
				machinesBox.Items.Add(machine.Name);
			}
			// Assumes the component has at least one machine. Index 0 stays selected even when the
			// list is hidden below, so showMrk_Click then uses the first machine.
			machinesBox.SelectedIndex = 0;

            // Single requires exactly one type setting with this key and throws otherwise.
            var typeMatch = componentTypes.Single(c => c.Info.Key == component.ComponentType);
            bool hasMachines = typeMatch.Info.HasMoreComponents;

            label1.Visible = hasMachines;
            machinesBox.Visible = hasMachines;
        }

        void SetButtonText()
        {
            var component = _data.Components[componentsBox.SelectedIndex];
			var typeMatch = componentTypes.Single(c => c.Info.Key == component.ComponentType);
            bool preLoaded = typeMatch.Info.HasPreLoadedMrk;
            showMrk.Text = preLoaded ? "Show MRK" : "Generate MRK";
        }


        void showMrk_Click(object sender, EventArgs e)
		{
			ErrorManager.WithErrorHandling(() =>
			{
				ErrorManager.WithLoadingIndicator(() =>
				{
					Logger.Debug("showMrk_Click");
					var component = _data.Components[componentsBox.SelectedIndex];
					var machine = component.Machines[machinesBox.SelectedIndex];
					var mrk = Connector.Instance.ApiService_Management.GetMasterRecoveryKeyAndInvalidateAfterLogin(_user.Realm, _user.UserName, machine.Key, component.ComponentType);
					// The key stays visible until another machine is selected, which clears it in
					// machinesBox_SelectedIndexChanged.
					resultText.Text = mrk.Key;
				});
			}, ShowError);
		}

		void componentsBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			FillMachinesBox();
			SetButtonText();
		}

		void machinesBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			resultText.Text = "";
		}
		void ShowError(string error)
		{
			MessageBox.Show(this, error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
