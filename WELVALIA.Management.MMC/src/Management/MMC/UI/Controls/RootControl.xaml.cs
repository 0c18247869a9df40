/*
 * Code-behind for a WPF user control whose constructor only loads the content declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for RootControl.xaml
    /// </summary>
    public partial class RootControl : UserControl
    {
        public RootControl()
        {
            InitializeComponent();
        }
    }
}
