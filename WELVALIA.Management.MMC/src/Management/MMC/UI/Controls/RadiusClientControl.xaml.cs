using System.Windows.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for RadiusClientControl.xaml
    /// </summary>
    public partial class RadiusClientControl : UserControl
    {
        public RadiusClientControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox can't be bound, so the secret is put in once and each change is written
        /// back to the view model.
        /// </summary>
        public void InitSharedSecret(RadiusClientViewModel viewModel)
        {
            SharedSecretBox.Password = viewModel.SharedSecret ?? string.Empty;
            SharedSecretBox.PasswordChanged += (sender, e) => viewModel.SharedSecret = SharedSecretBox.Password;
        }
    }
}
