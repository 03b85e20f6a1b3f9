/*
 * Shows the options dialog; the implementation opens it modally.
 */
namespace LanleVia.Click2CAD.Model
{
    public interface IOptionsDialogService
    {
        void ShowDialog();
    }
}
