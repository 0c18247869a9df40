using System.Windows.Controls;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for DomainControl.xaml
    /// </summary>
    public partial class DomainControl : UserControl
    {
        public DomainControl()
        {
            InitializeComponent();
        }
    }
}
