/*
 * Code-behind for a user control with no logic of its own; the constructor only loads the
 * XAML-defined layout.
 */
namespace WELVALIA.Management.MMC.UI.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for HardTokenPropertyPageControl.xaml
    /// </summary>
    public partial class HardTokenPropertyPageControl : UserControl
    {
        public HardTokenPropertyPageControl()
        {
            InitializeComponent();
        }
    }
}
