using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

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
        /// Blocks typed text that holds any character outside 0-9, such as "8a" or "-". Digits pass
        /// through.
        /// </summary>
        private void PortTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
