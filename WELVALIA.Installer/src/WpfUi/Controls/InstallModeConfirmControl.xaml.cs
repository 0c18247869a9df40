using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Confirmation of the change, repair or removal picked; its DataContext is an InstallModeConfirmControlVM.
    /// </summary>
    public partial class InstallModeConfirmControl : UserControl
    {
        public InstallModeConfirmControl()
        {
            InitializeComponent();
        }
    }
}
