/*
 * Connects the advanced-settings WPF form to the core settings kept by the management API. On
 * initialize it hooks save and cancel handlers for four sections (mobile-number attribute, API
 * toggle, hard-token toggle and delivery) and registers Refresh with the scope node. Refresh
 * fetches CoreSettings once and pushes it into each section's view model, clearing their dirty
 * flags. Each save builds a CoreSettings that carries only that section's value and sends it with
 * SetCoreSettings. Each cancel re-fetches the settings and reloads only its own section. All
 * server calls run inside WithErrorHandling.
 */
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using CLENSE = System.ComponentModel.DataAnnotations.ValidationAttribute;
using System.ComponentModel.DataAnnotations;
using R = WELVALIA.Management.MMC.Properties.Resources;
using System.Linq;


namespace WELVALIA.Management.MMC.AdvancedSettings
{
    class AdvancedSettingsFormView : WpfFormViewFor<AdvancedSettingsControl, AdvancedSettingsControlViewModel>
    {
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            this.ViewModel.MobileFieldOverride.Reset();
            ViewModel.MobileFieldOverride.OnSave += OnUserSave;

            // Gives the view model a callback that loads the non-preferred mobile attributes;
            // UpdateUser itself loads only the preferred ones.
            ViewModel.MobileFieldOverride.LoadOtherProperties = LoadOtherMobileNumberProperties;

            ViewModel.Api.OnSave += OnApiSave;
            ViewModel.Api.OnCancel += OnApiCancel;

            ViewModel.HardTokenSettings.OnSave += OnHardTokenSettingsSave;
            ViewModel.HardTokenSettings.OnCancel += OnHardTokenSettingsCancel;

            ViewModel.Delivery.OnSave += OnDeliverySave;
            ViewModel.Delivery.OnCancel += OnDeliveryCancel;

            // Makes a refresh of the scope node reload this form through Refresh.
            RefreshableScopeNode.RegisterNodeRefreshActionFor(this, Refresh);
        }

        protected override void OnShow()
        {
            // Reloads from the server each time the view is shown, so values changed elsewhere
            // appear and unsaved edits in the form are replaced.
            Refresh();
        }

        // Clean previously loaded content and load new one
        private void Refresh()
        {
            // One GetCoreSettings call feeds all four sections in order; if one update throws, the
            // sections before it are already refreshed and those after it keep their old values.
            WithErrorHandling(() =>
            {
                CoreSettings current = GetCurrentCoreSettings();

                // refresh user
                UpdateUser(current);

                // refresh api
                UpdateApi(current);

                // refresh hard token settings
                UpdateHardTokenSettings(current);

                //refresh delivery
                UpdateDelivery(current);
            });
        }

        #region user
        public void OnUserSave(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                // Updates the shown default attribute and status text first, then persists the
                // chosen attribute.
                this.ViewModel.MobileFieldOverride.DefaultSchemaProperty = this.ViewModel.MobileFieldOverride.SelectedSchemaProperty;
                this.ViewModel.MobileFieldOverride.OverrideStatusMessage = "Mobile numbers are currently stored in the '" + this.ViewModel.MobileFieldOverride.SelectedSchemaProperty + "' attribute.";
                var defaults = new CoreSettings()
                {
                    MobileNumberAttribute = this.ViewModel.MobileFieldOverride.SelectedSchemaProperty,
                };
                Connector.Instance.ApiService_Management.SetCoreSettings(defaults);
                ShowCoreRestartMessage();
            });
        }
        public void OnUserCancel(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                UpdateUser(GetCurrentCoreSettings());
            });
        }
        #endregion

        #region Api
        public void OnApiSave(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var defaults = new CoreSettings()
                {
                    ApiEnabled = ViewModel.Api.ApiEnabled,

                };
                // IsDirty is cleared only after SetCoreSettings returns, so a failed call leaves
                // the section marked as changed.
                Connector.Instance.ApiService_Management.SetCoreSettings(defaults);
                ViewModel.Api.IsDirty = false;
            });
        }
        public void OnApiCancel(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                this.UpdateApi(GetCurrentCoreSettings());
            });
        }
        #endregion

        #region Delivery
        public void OnDeliveryCancel(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                UpdateDelivery(GetCurrentCoreSettings());
            });
        }

        #endregion

        #region hard token settings
        public void OnHardTokenSettingsSave(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                var defaults = new CoreSettings()
                {
                    HardTokensEnabled = ViewModel.HardTokenSettings.HardTokensEnabled,
                };
                // As with the API save, the dirty flag is cleared only after the server call
                // succeeds.
                Connector.Instance.ApiService_Management.SetCoreSettings(defaults);
                ViewModel.HardTokenSettings.IsDirty = false;
            });
        }

        public void OnDeliverySave(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {

                // Rebuilds the delivery settings from DeliveryConfig instead of sending it as is:
                // the four channel selections are copied, and the per-app attribute maps are
                // flattened into one dictionary.
                DeliverySettings settings = new DeliverySettings();
                DeliveryControlViewModel deliveryParent = this.ViewModel.Delivery;

                settings.SendingOTP = deliveryParent.DeliveryConfig.SendingOTP;
                settings.Provisioning = deliveryParent.DeliveryConfig.Provisioning;
                settings.ProvisioningCustomApp = deliveryParent.DeliveryConfig.ProvisioningCustomApp;
                settings.OtpCustomApp = deliveryParent.DeliveryConfig.OtpCustomApp;

                //convert additionalAppSettings into flattened form 
                settings.AttributeNameMap = new Dictionary<string, string>();
                // The provisioning and OTP maps share one dictionary; Dictionary.Add throws on a
                // key present in both, so nothing is sent and WithErrorHandling reports the error.
                foreach (KeyValuePair<string, string> pair in deliveryParent.CreateAttributeNameMap(settings.ProvisioningCustomApp, MessageType.Provisioning))
                    settings.AttributeNameMap.Add(pair.Key, pair.Value);
                foreach (KeyValuePair<string, string> pair in deliveryParent.CreateAttributeNameMap(settings.OtpCustomApp, MessageType.SendingOTP))
                    settings.AttributeNameMap.Add(pair.Key, pair.Value);

                settings.AuthorizedCommand = true;
                var coreSettings = new CoreSettings()
                {
                    Delivery = settings,
                };
                Connector.Instance.ApiService_Management.SetCoreSettings(coreSettings);
                // The view model now holds the object that was just sent, including its flattened
                // AttributeNameMap.
                this.ViewModel.Delivery.DeliveryConfig = settings;
            });
        }

        public void OnHardTokenSettingsCancel(object sender, EventArgs e)
        {
            WithErrorHandling(() =>
            {
                UpdateHardTokenSettings(GetCurrentCoreSettings());
            });
        }
        #endregion


        /// <summary>
        /// Always refreshes the current attribute and status text. The preferred attribute list is
        /// loaded from the server only while PreferredPropertiesLoaded is false, so later refreshes
        /// keep the list already built, including entries appended by
        /// LoadOtherMobileNumberProperties.
        /// </summary>
        private void UpdateUser(CoreSettings currentCoreSettings)
        {
            string mobileNumber = currentCoreSettings.MobileNumberAttribute;

            ViewModel.MobileFieldOverride.OverrideStatusMessage = "Mobile numbers are currently stored in the '" + mobileNumber + "' attribute.";
            ViewModel.MobileFieldOverride.DefaultSchemaProperty = mobileNumber;
            if (!ViewModel.MobileFieldOverride.PreferredPropertiesLoaded)
            {
                // The true flag goes with Preferred = true below; LoadOtherMobileNumberProperties
                // passes false and marks its results as not preferred.
                IList<SchemaProperty> preferredMobileNumberProperties = Connector.Instance.ApiService_Management.GetPropertiesForCustomizableFields(true, CustomizableFieldTypes.MobileNumber);
                var mobileNumberVMList = preferredMobileNumberProperties.Select(p =>
                                                    new SchemaPropertyViewModel
                                                    {
                                                        Name = p.Name,
                                                        DisplayName = p.DisplayName,
                                                        Preferred = true,
                                                    }).ToList();
                ViewModel.MobileFieldOverride.SchemaProperties = mobileNumberVMList;
                ViewModel.MobileFieldOverride.PreferredPropertiesLoaded = true;
            }
            ViewModel.MobileFieldOverride.IsDirty = false;
        }

        /// <summary>
        /// Appends the non-preferred attributes to the existing list once; OtherPropertiesLoaded
        /// turns later calls into no-ops. It relies on UpdateUser having already set
        /// SchemaProperties, because AddRange is called on that list.
        /// </summary>
        private void LoadOtherMobileNumberProperties()
        {
            if (ViewModel.MobileFieldOverride.OtherPropertiesLoaded)
            {
                return; // properties were already loaded
            }
            IList<SchemaProperty> otherMobileNumberProperties = Connector.Instance.ApiService_Management.GetPropertiesForCustomizableFields(false, CustomizableFieldTypes.MobileNumber);
            var mobileNumberViewModels = ViewModel.MobileFieldOverride.SchemaProperties;
            mobileNumberViewModels.AddRange(otherMobileNumberProperties.Select(p =>
                                                    new SchemaPropertyViewModel
                                                    {
                                                        Name = p.Name,
                                                        DisplayName = p.DisplayName,
                                                        Preferred = false,
                                                    }).ToList());
            ViewModel.MobileFieldOverride.SchemaProperties = mobileNumberViewModels;
            ViewModel.MobileFieldOverride.OtherPropertiesLoaded = true;
        }

        private void UpdateApi(CoreSettings currentCoreSettings)
        {
            // ApiEnabled must be present in the fetched settings; reading Value of an empty one
            // throws, and the error goes to the caller's WithErrorHandling.
            var enabled = currentCoreSettings.ApiEnabled.Value;
            ViewModel.Api.ApiEnabled= enabled;
            ViewModel.Api.IsDirty = false;
        }

        private void UpdateHardTokenSettings(CoreSettings currentCoreSettings)
        {
            // Like UpdateApi, this needs HardTokensEnabled to be set in the fetched settings.
            var enabled = currentCoreSettings.HardTokensEnabled.Value;
            ViewModel.HardTokenSettings.HardTokensEnabled = enabled;
            ViewModel.HardTokenSettings.IsDirty = false;
        }

        private void UpdateDelivery(CoreSettings currentCoreSettings)
        {
            // Replaces the whole delivery config; if a delivery sub-view is open, it is
            // initialized again with the new settings so it shows them.
            ViewModel.Delivery.DeliveryConfig = currentCoreSettings.Delivery;
            if (ViewModel.Delivery.ActiveView != null ) 
            {
                ViewModel.Delivery.ActiveView.Initialize(ViewModel.Delivery, currentCoreSettings);
            }
            ViewModel.Delivery.IsDirty = false;
        }

        /// <summary>
        /// Every refresh and cancel path goes through here, so each one makes a new server call
        /// with no caching.
        /// </summary>
        private static CoreSettings GetCurrentCoreSettings()
        {
            return Connector.Instance.ApiService_Management.GetCoreSettings();
        }
    }
}
