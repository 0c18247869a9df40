using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Removal confirmation page; its DataContext is a CanUninstallVM.
    /// </summary>
    public partial class CanUninstallControl : UserControl
    {
        public CanUninstallControl()
        {
            InitializeComponent();
        }
    }
}
