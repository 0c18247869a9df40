using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Summary page; its DataContext is an InstallCompleteVM.
    /// </summary>
    public partial class InstallCompleteControl : UserControl
    {
        public InstallCompleteControl()
        {
            InitializeComponent();
        }
    }
}
