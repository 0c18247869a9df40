using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Uninstall options page; its DataContext is an AdditionalConfigControlVM.
    /// </summary>
    public partial class AdditionalConfigControl : UserControl
    {
        public AdditionalConfigControl()
        {
            InitializeComponent();
        }
    }
}
