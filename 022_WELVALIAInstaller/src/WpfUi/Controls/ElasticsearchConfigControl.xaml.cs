using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WELVALIA.Installer.WpfUi.ViewModels;

namespace WELVALIA.Installer.WpfUi.Controls
{
    /// <summary>
    /// Reporting Engine credentials page; its DataContext is an ElasticsearchConfigControlVM.
    /// </summary>
    public partial class ElasticsearchConfigControl : UserControl
    {
        public ElasticsearchConfigControl()
        {
            InitializeComponent();
            ElasticsearchPasswordBox.PasswordChanged += OnPasswordChanged;
            ElasticsearchPasswordConfirmBox.PasswordChanged += OnPasswordChanged;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// PasswordBox.Password can't be bound, so what the user types is copied to the view model
        /// here, box by box.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ElasticsearchConfigControlVM;
            if (vm == null)
            {
                return;
            }
            if (sender == ElasticsearchPasswordBox && vm.Value_Elasticsearch_Password != ElasticsearchPasswordBox.Password)
            {
                vm.Value_Elasticsearch_Password = ElasticsearchPasswordBox.Password;
            }
            if (sender == ElasticsearchPasswordConfirmBox && vm.Value_Elasticsearch_Password_Confirm != ElasticsearchPasswordConfirmBox.Password)
            {
                vm.Value_Elasticsearch_Password_Confirm = ElasticsearchPasswordConfirmBox.Password;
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
            var vm = DataContext as ElasticsearchConfigControlVM;
            if (vm == null)
            {
                return;
            }
            if (ElasticsearchPasswordBox.Password != vm.Value_Elasticsearch_Password)
            {
                ElasticsearchPasswordBox.Password = vm.Value_Elasticsearch_Password;
            }
            if (ElasticsearchPasswordConfirmBox.Password != vm.Value_Elasticsearch_Password_Confirm)
            {
                ElasticsearchPasswordConfirmBox.Password = vm.Value_Elasticsearch_Password_Confirm;
            }
        }
    }
}
