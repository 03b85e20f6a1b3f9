/*
 * Shows the options dialog modally, owned by the main window, and returns when it closes.
 */
using System.Windows;
using LanleVia.Click2CAD.View;

namespace LanleVia.Click2CAD.Model
{
    public class OptionsDialogService : IOptionsDialogService
    {
        public void ShowDialog()
        {
            new OptionsDialog { Owner = Application.Current.MainWindow }.ShowDialog();
        }
    }
}
