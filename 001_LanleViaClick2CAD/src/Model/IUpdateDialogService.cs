/*
 * Shows the update dialog; the nullable result is the dialog's outcome.
 */
namespace LanleVia.Click2CAD.Model
{
    public interface IUpdateDialogService
    {
        bool? ShowDialog();
    }
}
