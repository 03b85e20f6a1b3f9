/*
 * Shows the update error view and opens its hyperlinks outside the application.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;
using LanleVia.Click2CAD.Localization;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for UpdateErrorView.xaml
    /// </summary>
    public partial class UpdateErrorView : UserControl
    {
        public UpdateErrorView()
        {
            this.InitializeComponent();
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's URI is handed to the operating system to open. Marking the event handled
            // stops the hosting element from navigating to it as well.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()));
            e.Handled = true;
        }
    }
}
