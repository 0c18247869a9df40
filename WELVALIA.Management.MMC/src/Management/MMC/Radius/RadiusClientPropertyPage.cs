/*
 * Property page for editing one RADIUS client under one server settings key. Construction loads
 * the client, by id or as given, along with the core settings. OnInitialize builds the view model,
 * fills the group and realm choices, and wires the dirty, name and IP checks. Apply and OK both go
 * through Save. Save turns on validation and blocks invalid input with a message. It skips the
 * server call when nothing changed, and otherwise sends the client and raises OnSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Utilities;
using Microsoft.ManagementConsole.Advanced;
using Connector = WELVALIA.Services.Connector.Connector;
using WindowsFormsMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using WindowsFormsDialogResult = System.Windows.Forms.DialogResult;
using WindowsFormsMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace WELVALIA.Management.MMC.Radius
{
  public class RadiusClientPropertyPage : WpfPropertyPageFor<RadiusClientControl, RadiusClientViewModel>
  {
    private readonly string _serverSettingsKey;
    private readonly Services.Interfaces.ApiDTOs.RadiusClientSettings _client;
    private readonly bool _mobilePinEnforced;

    /// <summary>
    /// The client is fetched before delegating, so an exception from this lookup leaves the
    /// constructor, outside the page's own WithErrorHandling.
    /// </summary>
    public RadiusClientPropertyPage(string clientId, string serverSettingsKey)
      : this(Connector.Instance.ApiService_Management.GetRadiusClientById(clientId, serverSettingsKey), serverSettingsKey)
    { }

    /// <summary>
    /// The pin-enforcement flag is read once here and handed to the view model in OnInitialize.
    /// </summary>
    public RadiusClientPropertyPage(Services.Interfaces.ApiDTOs.RadiusClientSettings client, string serverSettingsKey) : base(354, 610)
    {
      _client = client;
      _serverSettingsKey = serverSettingsKey;
      var coreSettings = Connector.Instance.ApiService_Management.GetCoreSettings();
      _mobilePinEnforced = coreSettings.MobileAppPinEnforced.Value;
      Title = "RADIUS Client Configuration";
    }

    protected override void OnInitialize()
    {
      base.OnInitialize();

      ViewModel = new RadiusClientViewModel(_client, _mobilePinEnforced);
      ViewModel.AccessGroups = new System.Collections.ObjectModel.ObservableCollection<RadiusClientViewModel.ActiveDirectoryGroup>(GetAdGroupsList());
      ViewModel.Realms = new System.Collections.ObjectModel.ObservableCollection<RadiusClientViewModel.Realm>(GetRealmList());
      var radiusClientControl = Control.HostedControl;
      radiusClientControl.InitSharedSecret(ViewModel);
      ViewModel.OnDirtyChanged += OnControlDirtyChanged;
      // This is reset once the view model is built and wired, so the loaded values count as
      // unchanged.
      ViewModel.IsDirty = false;
      ViewModel.OnCheckNameInUse += CheckNameInUse;
      ViewModel.OnCheckIpAddressInUse += CheckIpAddressInUse;
      // Validation errors stay hidden while the user edits; Save turns them on.
      ViewModel.MustValidate = false;
    }

    private void OnControlDirtyChanged(object sender, EventArgs e)
    {
      Dirty = ViewModel.IsDirty;
    }

    protected override bool OnApply()
    {
      return Save();
    }

    protected override bool OnOK()
    {
      return Save();
    }

    public event EventHandler OnSave;

    private bool Save()
    {
      // This is set before IsValid is read, so highlighted errors appear from the first save
      // attempt onward.
      ViewModel.MustValidate = true;
      if (ViewModel.IsValid)
      {
        if (ViewModel.IsDirty)
        {
          var success = false;
          WithErrorHandling(() =>
          {
            // This sends _client, the same object that was passed to the view model in
            // OnInitialize.
            Connector.Instance.ApiService_Management.UpdateRadiusClient(_client, _serverSettingsKey);
            // OnSave fires only after the update returns, so listeners such as the client list
            // reload saved data.
            OnSave?.Invoke(this, new EventArgs());
            ViewModel.IsDirty = false;
            success = true;
          });

          // false reports that the apply did not succeed when the update did not complete.
          return success;
        }
        // When the input is valid but unchanged, nothing is sent and true is returned.
        return true;
      }
      else
      {
        ParentSheet.ShowDialog(new MessageBoxParameters
        {
          Text = "Unable to save your changes. Please correct the highlighted errors before trying again; more information is available by hovering over the highlighted area.",
          Caption = "Error Saving Changes",
          Buttons = WindowsFormsMessageBoxButtons.OK,
          Icon = WindowsFormsMessageBoxIcon.Exclamation
        });
        return false;
      }
    }

    private bool CheckNameInUse(object sender, EventArgs e)
    {
      var clients = new List<Services.Interfaces.ApiDTOs.RadiusClientSettings>();
      WithErrorHandling(() =>
      {
        clients = Connector.Instance.ApiService_Management.GetRadiusClients(_serverSettingsKey);
      });
      // The client's own Id is skipped, so keeping its current name is not a clash. If the fetch
      // fails, the list stays empty and the name is reported as free.
      return clients.Any(client => client.Id != _client.Id && client.ClientName == ViewModel.Name);
    }

    private bool CheckIpAddressInUse(object sender, EventArgs e)
    {
      var clients = new List<Services.Interfaces.ApiDTOs.RadiusClientSettings>();
      WithErrorHandling(() =>
      {
        clients = Connector.Instance.ApiService_Management.GetRadiusClients(_serverSettingsKey);
      });
      // Addresses are compared after normalisation on both sides, and the client's own entry is
      // skipped; an empty list after a failed fetch reports the address as free.
      return clients.Any(client => client.Id != _client.Id && IpParser.NormalizeIP_orNull(client.ClientIp) == IpParser.NormalizeIP_orNull(ViewModel.IpAddress));
    }

    private List<RadiusClientViewModel.ActiveDirectoryGroup> GetAdGroupsList()
    {
      var groups = new List<RadiusClientViewModel.ActiveDirectoryGroup>();
      WithErrorHandling(() =>
      {
        // The group's Name maps to SamAccountName and its DisplayName to Name; if the fetch fails,
        // the list stays empty.
        groups.AddRange(Connector.Instance.ApiService_Management.GetGroups().Select(g => new RadiusClientViewModel.ActiveDirectoryGroup
        {
          SamAccountName = g.Name,
          Name = g.DisplayName
        }));
      });
      return groups;
    }

    private List<RadiusClientViewModel.Realm> GetRealmList()
    {
      var realms = new List<RadiusClientViewModel.Realm>();
      // Two fixed choices come first, followed by one entry per server realm with a prefixed Id:
      // for example, realm Id 42 becomes "selected_42". If the realm fetch fails, only the two
      // fixed entries remain.
      realms.Add(new RadiusClientViewModel.Realm { Id = "current_", FullName = "(Current AD domain)" });
      realms.Add(new RadiusClientViewModel.Realm { Id = "trust_", FullName = "(Current AD domain and domains in trust)" });

      WithErrorHandling(() =>
      {
        realms.AddRange(Connector.Instance.ApiService_Management.GetRealms().Select(r => new RadiusClientViewModel.Realm
        {
          Id = "selected_" + r.Realm.Id,
          FullName = r.Realm.FullName
        }));
      });
      return realms;
    }
  }
}
