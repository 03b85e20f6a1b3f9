/*
 * Modal dialog that reports a download failure. It plays the system exclamation sound while it is
 * being set up and closes with a true result when OK is clicked.
 */
using System.Media;
using System.Windows;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    ///     Interaction logic for DownloaderErrorDialog
    /// </summary>
    public partial class DownloaderErrorDialog
    {
        public DownloaderErrorDialog()
        {
            InitializeComponent();
        }

        public override void BeginInit()
        {
            // This runs during initialization, so the sound plays as the dialog is built, before
            // it is shown.
            SystemSounds.Exclamation.Play();
            base.BeginInit();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
