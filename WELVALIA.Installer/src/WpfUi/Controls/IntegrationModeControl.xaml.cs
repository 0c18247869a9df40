using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Deployment type page; its DataContext is an IntegrationModeControlVM.
    /// </summary>
    public partial class IntegrationModeControl : UserControl
    {
        public IntegrationModeControl()
        {
            InitializeComponent();
        }
    }
}
