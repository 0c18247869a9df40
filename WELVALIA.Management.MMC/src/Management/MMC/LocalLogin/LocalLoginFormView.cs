/*
 * Shows and edits the global Windows login settings stored on the server under the component type
 * key "windows_login". OnInitialize wires the view model's save, cancel and show-computers events.
 * Each time the form is shown or the node is refreshed, UpdateGlobal reloads the settings,
 * overwriting the view model and clearing its dirty flag. Save sends the view model's values back
 * as a one-item settings list. Cancel discards edits by reloading from the server. All server
 * calls run inside WithErrorHandling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Shared.Statistics.Mmc;
using Microsoft.ManagementConsole;
using NLog;
using Connector = WELVALIA.Services.Connector.Connector;

namespace WELVALIA.Management.MMC.LocalLogin
{
  class LocalLoginFormView : WpfFormViewFor<LocalLoginControl, LocalLoginControlViewModel>
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    protected override void OnInitialize(AsyncStatus status)
    {
      Logger.Debug("Initialising Local Login settings form...");

      base.OnInitialize(status);
      // The handlers are subscribed only here; OnShow and node refresh reload values through
      // UpdateGlobal and add no further handlers.
      ViewModel.LocalLoginGlobal.OnSave += OnGlobalSave;
      ViewModel.LocalLoginGlobal.OnCancel += OnGlobalCancel;
      ViewModel.Computers.OnShowComputers += OnShowComputers;
      RefreshableScopeNode.RegisterNodeRefreshActionFor(this, () => Refresh());
    }

    protected override void OnShow()
    {
      Refresh();
    }

    private void Refresh()
    {
      WithErrorHandling(() =>
      {
        UpdateGlobal();
      });
    }

    private void UpdateGlobal()
    {
      // Single throws unless the server returns exactly one entry for this key, so an empty or
      // duplicated result stops the load inside WithErrorHandling before any view model value
      // changes.
      var localLoginSettings = Connector.Instance.ApiService_Management.GetComponentTypeSettings("windows_login").Single().Settings.LocalLoginSettings;
      ViewModel.LocalLoginGlobal.SafeModeEnabled = localLoginSettings.SafeModeEnabled.Value;
      ViewModel.LocalLoginGlobal.ScreenLockEnabled = localLoginSettings.ScreenLockEnabled.Value;
      ViewModel.LocalLoginGlobal.UACEnabled = localLoginSettings.UACEnabled.Value;
      // The UI and service enums are converted by numeric value, here and in the reverse cast in
      // OnGlobalSave, so their members must keep matching numbers.
      ViewModel.LocalLoginGlobal.OfflineMode = (OfflineOTPModeUi) localLoginSettings.OfflineMode.Value;
      ViewModel.LocalLoginGlobal.AllowWithNotPossibleCredentials = localLoginSettings.AllowWithNotPossibleCredentials.Value;
      // This is cleared after every property has been assigned, so the freshly loaded values count
      // as the saved state.
      ViewModel.LocalLoginGlobal.IsDirty = false;
    }

    private void OnGlobalSave(object sender, EventArgs eventArgs)
    {
      WithErrorHandling(() =>
      {
        // Only LocalLoginSettings is filled in, so the request carries just the windows_login key
        // and these local login values.
        var localLoginSettings = new LocalLoginSettings();
        localLoginSettings.SafeModeEnabled = ViewModel.LocalLoginGlobal.SafeModeEnabled;
        localLoginSettings.ScreenLockEnabled = ViewModel.LocalLoginGlobal.ScreenLockEnabled;
        localLoginSettings.UACEnabled = ViewModel.LocalLoginGlobal.UACEnabled;
        localLoginSettings.OfflineMode = (OfflineOTPMode) ViewModel.LocalLoginGlobal.OfflineMode;
        localLoginSettings.AllowWithNotPossibleCredentials = ViewModel.LocalLoginGlobal.AllowWithNotPossibleCredentials;
        List<ComponentTypeWithSettings> componentTypeSettingsList = new List<ComponentTypeWithSettings>();
        var cltws = new ComponentTypeWithSettings();
        cltws.Info = new ComponentTypeInfo_KeyOnly();
        cltws.Info.Key = "windows_login";
        cltws.Settings = new ComponentTypeSettings();
        cltws.Settings.LocalLoginSettings = localLoginSettings;
        componentTypeSettingsList.Add(cltws);
        Connector.Instance.ApiService_Management.SetComponentTypeSettings(componentTypeSettingsList);
        // This is reached only if SetComponentTypeSettings returns, so a failed save leaves the
        // form marked dirty.
        ViewModel.LocalLoginGlobal.IsDirty = false;
      });
    }

    private void OnGlobalCancel(object sender, EventArgs eventArgs)
    {
      WithErrorHandling(() =>
      {
        // Cancel discards unsaved edits by reloading the stored values from the server.
        UpdateGlobal();
      });
    }

    public void OnShowComputers(object sender, EventArgs e)
    {
      WithErrorHandling(() =>
      {
        Computers.ComputersForm computersForm = new Computers.ComputersForm(SnapIn, "Windows Login Machines", "windows_login");
        computersForm.ShowDialog();
      });
    }
  }
}
