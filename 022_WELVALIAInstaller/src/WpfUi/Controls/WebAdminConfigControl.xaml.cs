using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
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
            WebConsolePasswordBox.PasswordChanged += OnPasswordChanged;
            WebConsolePasswordConfirmBox.PasswordChanged += OnPasswordChanged;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// PasswordBox.Password can't be bound, so what the user types is copied to the view model
        /// here, box by box.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as WebAdminConfigControlVM;
            if (vm == null)
            {
                return;
            }
            if (sender == WebConsolePasswordBox && vm.Value_WebConsole_Password != WebConsolePasswordBox.Password)
            {
                vm.Value_WebConsole_Password = WebConsolePasswordBox.Password;
            }
            if (sender == WebConsolePasswordConfirmBox && vm.Value_WebConsole_Password_Confirm != WebConsolePasswordConfirmBox.Password)
            {
                vm.Value_WebConsole_Password_Confirm = WebConsolePasswordConfirmBox.Password;
            }
        }

        /// <summary>
        /// The view model's passwords are shown when the page gets its view model and whenever the
        /// view model announces a change (a new config, or passwords cleared).
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as INotifyPropertyChanged;
            if (oldViewModel != null)
            {
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            var newViewModel = e.NewValue as INotifyPropertyChanged;
            if (newViewModel != null)
            {
                newViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            ShowPasswords();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowPasswords();
        }

        private void ShowPasswords()
        {
            var vm = DataContext as WebAdminConfigControlVM;
            if (vm == null)
            {
                return;
            }
            if (WebConsolePasswordBox.Password != vm.Value_WebConsole_Password)
            {
                WebConsolePasswordBox.Password = vm.Value_WebConsole_Password;
            }
            if (WebConsolePasswordConfirmBox.Password != vm.Value_WebConsole_Password_Confirm)
            {
                WebConsolePasswordConfirmBox.Password = vm.Value_WebConsole_Password_Confirm;
            }
        }
    }
}
