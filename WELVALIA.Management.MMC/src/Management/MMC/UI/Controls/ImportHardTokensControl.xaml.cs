/*
 * Code-behind for a WPF user control whose constructor only loads the content declared in its XAML
 * file, adding no logic.
 */
using System.Windows;
using System.Windows.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using Microsoft.Win32;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for ImportHardTokensControl.xaml
    /// </summary>
    public partial class ImportHardTokensControl : UserControl
    {
        public ImportHardTokensControl()
        {
            InitializeComponent();
        }
    }
}
