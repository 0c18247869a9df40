using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using WELVALIA.Installer.WpfUi.ViewModels;

namespace WELVALIA.Installer.WpfUi
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
	public partial class MainWindow
	{
        public MainWindow()
        {
            this.Closing += this.OnClosing;
            this.InitializeComponent();
        }

        /// <summary>
        /// Every close request is cancelled here and handed to the view model's close command, so
        /// closing is decided there and not by WPF.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // stop the close and send the signal to the bootstrap to close.
            var vm = ((MainWindowVM) DataContext);
            vm.CloseWindowCommand.Execute(this);
            
            cancelEventArgs.Cancel = true;
        }
	}
}
