using System.Windows.Controls;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for WebAppsControl.xaml
    /// </summary>
    public partial class WebAppsControl : UserControl
    {
        /// <summary>
        /// Only builds the XAML tree, which is an empty Grid.
        /// </summary>
        public WebAppsControl()
        {
            InitializeComponent();
        }
    }
}
