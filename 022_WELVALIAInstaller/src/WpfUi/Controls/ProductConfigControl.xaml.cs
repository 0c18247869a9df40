using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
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
            ProxyPasswordBox.PasswordChanged += OnPasswordChanged;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// PasswordBox.Password can't be bound, so what the user types is copied to the view model
        /// here, box by box.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ProductConfigControlVM;
            if (vm == null)
            {
                return;
            }
            if (sender == ProxyPasswordBox && vm.Value_Proxy_Password != ProxyPasswordBox.Password)
            {
                vm.Value_Proxy_Password = ProxyPasswordBox.Password;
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
            var vm = DataContext as ProductConfigControlVM;
            if (vm == null)
            {
                return;
            }
            if (ProxyPasswordBox.Password != vm.Value_Proxy_Password)
            {
                ProxyPasswordBox.Password = vm.Value_Proxy_Password;
            }
        }
    }
}
