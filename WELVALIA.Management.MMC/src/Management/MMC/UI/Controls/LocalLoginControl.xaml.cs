/*
 * Code-behind for a WPF user control that loads its XAML and gives its alert control the path
 * "components/windows_login". It also marks bring-into-view requests as handled.
 */
using System.Windows;
using System.Windows.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for LocalLoginControl.xaml
    /// </summary>
    public partial class LocalLoginControl : UserControl
    {
        public LocalLoginControl()
        {
            InitializeComponent();
            alertControl.SetPath("components/windows_login");
        }

        /// <summary>
        /// Setting Handled stops this bubbling routed event, so an enclosing ScrollViewer does not
        /// scroll when a child asks to be brought into view.
        /// </summary>
        private void StackPanel_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
