/*
 * Shows the update dialog modally over the main window. The static field lets only one dialog be
 * open at a time across all instances: a second call while it is open focuses it and returns null.
 */
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.View;
using System.Windows;

namespace LanleVia.Click2CAD.Model
{
    [UsedImplicitly]
    public class UpdateDialogService : IUpdateDialogService
    {
        private static UpdateDialog? dialog;

        public bool? ShowDialog()
        {
            if (dialog != null)
            {
                dialog.Focus();
                return null;
            }

            dialog = new UpdateDialog
            {
                Owner = Application.Current.MainWindow
            };

            bool? result = dialog.ShowDialog();
            // Cleared after the dialog closes, so the next call opens a new one.
            dialog = null;

            return result;
        }
    }
}
