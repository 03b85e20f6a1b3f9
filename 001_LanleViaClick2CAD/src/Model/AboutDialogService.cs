/*
 * Shows the about dialog modally, owned by the main window, and returns when it closes.
 */
using System.Windows;
using LanleVia.Click2CAD.View;

namespace LanleVia.Click2CAD.Model
{
    public class AboutDialogService : IAboutDialogService
    {
        public void ShowDialog()
        {
            new AboutDialog { Owner = Application.Current.MainWindow }.ShowDialog();
        }
    }
}
