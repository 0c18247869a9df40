/*
 * Code-behind for a WPF user control whose constructor only loads the content declared in its XAML
 * file.
 */
using System.Windows.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for HardTokenResyncControl.xaml
    /// </summary>
    public partial class HardTokenResyncControl : UserControl
    {
        public HardTokenResyncControl()
        {
            InitializeComponent();
        }
    }
}
