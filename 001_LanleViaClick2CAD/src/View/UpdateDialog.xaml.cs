/*
 * Closes the modal update dialog from its two buttons by setting DialogResult.
 */
using System.Windows;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog
    {
        public UpdateDialog()
        {
            this.InitializeComponent();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return false here, or
            // true for the close button below.
            this.DialogResult = false;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
