using System.Windows;
using System.Windows.Controls;
using WELVALIA.Installer.WpfUi.ViewModels;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Terms of use page; its DataContext is a LicenseControlVM.
    /// </summary>
    public partial class LicenseControl : UserControl
    {
        public LicenseControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// An RTF file can't be bound, so the file the view model names is read into the document
        /// when the page is shown.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as LicenseControlVM;
            if (vm != null && vm.LicenseRtfFile != null)
            {
                LicenseDocument.LoadRtfFile(vm.LicenseRtfFile);
            }
        }
    }
}
