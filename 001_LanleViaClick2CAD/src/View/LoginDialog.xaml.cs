/*
 * Login dialog that focuses the user name box first. When OK is clicked, it copies the typed
 * password into the view model as a SecureString.
 */
using System.Windows;
using LanleVia.Click2CAD.ViewModel;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    ///     Interaction logic for LoginDialog
    /// </summary>
    public partial class LoginDialog
    {
        public LoginDialog()
        {
            InitializeComponent();
            UserNameTextBox.Focus();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            ((LoginDialogViewModel)DataContext).Password = PasswordBox.SecurePassword;
            DialogResult = true;
        }
    }
}
