using System.Windows.Controls;
using WELVALIA.Installer.WpfUi.Helpers;
using WELVALIA.Installer.WpfUi.ViewModels;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Advanced configuration page (ports, database, proxy); its DataContext is a ProductConfigControlVM.
    /// </summary>
    public partial class ProductConfigControl : UserControl
    {
        public ProductConfigControl()
        {
            InitializeComponent();
            PasswordBoxSync.Bind<ProductConfigControlVM>(this, ProxyPasswordBox, vm => vm.Value_Proxy_Password, (vm, password) => vm.Value_Proxy_Password = password,
                (vm, listener) => vm.ConfigChanged += listener);
        }
    }
}
