/*
 * Shows the about dialog; the implementation opens it modally.
 */
namespace LanleVia.Click2CAD.Model
{
    public interface IAboutDialogService
    {
        void ShowDialog();
    }
}
