using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// One check in a checks list; its DataContext is a PrerequisiteVM.
    /// </summary>
    public partial class PrerequisiteItemControl : UserControl
    {
        public PrerequisiteItemControl()
        {
            InitializeComponent();
        }
    }
}
