using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Change, repair or remove page; its DataContext is an InstallModeControlVM.
    /// </summary>
    public partial class InstallModeControl : UserControl
    {
        public InstallModeControl()
        {
            InitializeComponent();
        }
    }
}
