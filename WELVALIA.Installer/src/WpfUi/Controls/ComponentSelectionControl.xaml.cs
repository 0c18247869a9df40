using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Component selection page; its DataContext is a ComponentSelectionControlVM.
    /// </summary>
    public partial class ComponentSelectionControl : UserControl
    {
        public ComponentSelectionControl()
        {
            InitializeComponent();
        }
    }
}
