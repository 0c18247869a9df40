/*
 * Code-behind for a WPF settings control that loads its XAML and passes the path "settings" to its
 * alert control. It forwards a mouse event to its view model and stops bring-into-view scrolling.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WELVALIA.Management.MMC.UI.ViewModels;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public SettingsControl()
        {
            InitializeComponent();
            alertControl.SetPath("settings");
        }

        private void ResetSettings(object sender, MouseButtonEventArgs e)
        {
            // The sender and mouse arguments are passed unchanged to ResetSettingsEvent on the
            // SettingsControlViewModel expected as DataContext.
            var dc = DataContext as SettingsControlViewModel;
            dc.ResetSettingsEvent(sender, e);
        }

        /// <summary>
        /// Handling the request stops enclosing scroll containers from jumping to the element.
        /// </summary>
        private void StackPanel_RequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
