using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Checks page (startup checks and requirement checks); its DataContext is a PrerequisiteControlVM.
    /// </summary>
    public partial class PrerequisiteControl : UserControl
    {
        public PrerequisiteControl()
        {
            InitializeComponent();
        }
    }
}
