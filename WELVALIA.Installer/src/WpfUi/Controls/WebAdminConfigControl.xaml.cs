/*
 * Initialises the Web Admin credentials page and ties its password box and confirmation box to the
 * two WebAdminConfigControlVM password properties through PasswordBoxSync, since a WPF PasswordBox
 * cannot be data-bound directly.
 */
using System.Windows.Controls;
using WELVALIA.Installer.WpfUi.Helpers;
using WELVALIA.Installer.WpfUi.ViewModels;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Web Admin credentials page; its DataContext is a WebAdminConfigControlVM.
    /// </summary>
    public partial class WebAdminConfigControl : UserControl
    {
        public WebAdminConfigControl()
        {
            InitializeComponent();
            // Bind is given a getter, a setter and a ConfigChanged subscription hook. It must run
            // after InitializeComponent has created WebConsolePasswordBox.
            PasswordBoxSync.Bind<WebAdminConfigControlVM>(this, WebConsolePasswordBox, vm => vm.Value_WebConsole_Password, (vm, password) => vm.Value_WebConsole_Password = password,
                (vm, listener) => vm.ConfigChanged += listener);
            PasswordBoxSync.Bind<WebAdminConfigControlVM>(this, WebConsolePasswordConfirmBox, vm => vm.Value_WebConsole_Password_Confirm, (vm, password) => vm.Value_WebConsole_Password_Confirm = password,
                (vm, listener) => vm.ConfigChanged += listener);
        }
    }
}
