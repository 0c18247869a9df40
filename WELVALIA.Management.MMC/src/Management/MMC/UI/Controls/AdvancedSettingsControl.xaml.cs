/*
 * Code-behind for a WPF user control that loads its XAML content and then gives its alert control
 * the path "settings".
 */
using System.Windows.Controls;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for AdvancedSettingsControl.xaml
    /// </summary>
    public partial class AdvancedSettingsControl : UserControl
    {
        public AdvancedSettingsControl()
        {
            InitializeComponent();
            // alertControl is a named XAML element, assigned only inside InitializeComponent, so
            // this call has to come after it.
            alertControl.SetPath("settings");
        }
    }
}
