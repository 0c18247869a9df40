/*
 * Initialises the Reporting Engine credentials page and ties its password box and confirmation box
 * to the matching ElasticsearchConfigControlVM properties through PasswordBoxSync. This is needed
 * because a WPF PasswordBox has no bindable password property.
 */
using System.Windows.Controls;
using WELVALIA.Installer.WpfUi.Helpers;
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
            // Each Bind receives a getter, a setter and a hook that adds a listener to
            // ConfigChanged. The calls must come after InitializeComponent, which creates the
            // named boxes.
            PasswordBoxSync.Bind<ElasticsearchConfigControlVM>(this, ElasticsearchPasswordBox, vm => vm.Value_Elasticsearch_Password, (vm, password) => vm.Value_Elasticsearch_Password = password,
                (vm, listener) => vm.ConfigChanged += listener);
            PasswordBoxSync.Bind<ElasticsearchConfigControlVM>(this, ElasticsearchPasswordConfirmBox, vm => vm.Value_Elasticsearch_Password_Confirm, (vm, password) => vm.Value_Elasticsearch_Password_Confirm = password,
                (vm, listener) => vm.ConfigChanged += listener);
        }
    }
}
