using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using LanleVia.Click2CAD.ViewModel;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for ProxySettingsView.xaml
    /// </summary>
    public partial class ProxySettingsView : UserControl
    {
        public ProxySettingsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Blocks any typed text that contains a non-digit character. For example, "8a" is rejected
        /// and "80" is accepted.
        /// </summary>
        private void PortTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// The password box doesn't expose a bindable password, so each change copies its
        /// SecurePassword into the HTTP proxy settings. The data context must be a
        /// ProxySettingsPageViewModel, or the cast throws.
        /// </summary>
        private void HttpPasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ProxySettingsPageViewModel)DataContext).Http.ProxyPassword = HttpPasswordBox.SecurePassword;
        }

        /// <summary>
        /// Does the same for the HTTPS proxy settings, which are kept separately from the HTTP
        /// ones.
        /// </summary>
        private void HttpsPasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ProxySettingsPageViewModel)DataContext).Https.ProxyPassword = HttpsPasswordBox.SecurePassword;
        }
    }
}
