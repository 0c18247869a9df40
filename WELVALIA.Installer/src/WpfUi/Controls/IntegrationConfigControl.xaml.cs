using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Authentication Server access page; its DataContext is an IntegrationConfigControlVM.
    /// </summary>
    public partial class IntegrationConfigControl : UserControl
    {
        public IntegrationConfigControl()
        {
            InitializeComponent();
        }
    }
}
