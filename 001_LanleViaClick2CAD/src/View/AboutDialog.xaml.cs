/*
 * Dialog whose hyperlinks open their address through the shell when clicked.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using LanleVia.Click2CAD.ViewModel;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    ///     Interaction logic for AboutDialog
    /// </summary>
    public partial class AboutDialog
    {

        public AboutDialog()
        {
            InitializeComponent();
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Handled is set to true so that WPF does not navigate to the link as well.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()));
            e.Handled = true;
        }
    }
}
