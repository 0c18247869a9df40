/*
 * Code-behind for a WPF user control with two password elements, PasswordHidden and PasswordPlain.
 * Only one of them is visible at a time, chosen by whether PasswordPlain holds any text.
 */
using System.Windows.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for AuthApiCredentialsControl.xaml
    /// </summary>
    public partial class AuthApiCredentialsControl : UserControl
    {
        public AuthApiCredentialsControl()
        {
            InitializeComponent();
        }
        
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When PasswordPlain has text, it is shown and PasswordHidden is hidden. Null or empty
            // text reverses this. Both use Hidden rather than Collapsed, so each element keeps its
            // layout space.
            if (!string.IsNullOrEmpty(PasswordPlain.Text))
            {
                PasswordHidden.Visibility = System.Windows.Visibility.Hidden;
                PasswordPlain.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                PasswordHidden.Visibility = System.Windows.Visibility.Visible;
                PasswordPlain.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
