/*
 * Code-behind for the WPF user control MobileFieldOverrideControl, whose constructor only loads
 * the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for MobileFieldOverrideControl.xaml
    /// </summary>
    public partial class MobileFieldOverrideControl : UserControl
    {
        public MobileFieldOverrideControl()
        {
            InitializeComponent();
        }

    }
}
