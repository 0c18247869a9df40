/*
 * Aggregates the settings sections into one view model, creating each child in the constructor,
 * and handles a reset request. ResetSettingsEvent asks for confirmation, then walks every
 * component type from the management API and, for types flagged as IIS filters, unregisters each
 * of their components by key. Success and failure are both reported in message boxes; nothing here
 * refreshes the UI, which is why the success message asks the user to refresh the root node.
 */
using System.Windows.Input;
using System.Windows;
using WELVALIA.Services.Connector;


namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class SettingsControlViewModel : ViewModelBase
    {
        public MobileControlViewModel Mobile { get; private set; }
        public RadiusControlViewModel Radius { get; private set; }
        public WebAppsControlViewModel WebApps { get; private set; }
        public ADFSControlViewModel ADFS { get; private set; }
        public TrustedNetworksControlViewModel TrustedNetworks { get; private set; }

        public SettingsControlViewModel()
        {
            Mobile = new MobileControlViewModel();
            Radius = new RadiusControlViewModel();
            WebApps = new WebAppsControlViewModel();
            ADFS = new ADFSControlViewModel();
            TrustedNetworks = new TrustedNetworksControlViewModel();
        }
        
        /// <summary>
        /// Its signature matches a mouse-button event handler, so it can be attached directly to an
        /// element's mouse event.
        /// </summary>
        public void ResetSettingsEvent(object sender, MouseButtonEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Are you sure you want to permanently delete the settings for ALL web apps?", "Reset All WebApps", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // One call lists the types, then one call lists components per IIS-filter type
                    // and one unregister call runs per component; an exception stops the loops, so
                    // components already handled stay unregistered and the rest remain.
                    foreach (var componentType in Connector.Instance.ApiService_Management.GetComponentTypeSettings())
                    {
                        if (componentType.Info.IsIisFilter)
                        {
                            foreach (var component in Connector.Instance.ApiService_Management.GetComponentSettings(componentType.Info.Key))
                            {
                                Connector.Instance.ApiService_Management.UnregisterComponentByKey(componentType.Info.Key, component.Info.Key);
                            }
                        }
                    }
                    MessageBox.Show("All settings have been deleted.  You need to refresh your root node for the changes to be reflected in the UI.", "Success.");
                }
                catch (System.Exception e2)
                {
                    // Only the exception's message is shown, not its type or stack trace.
                    MessageBox.Show("An error occurred: " + e2.Message, "Error.");
                }
            }
        }
    }
}
