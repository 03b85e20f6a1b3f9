/*
 * The contract of an options-dialog page: cancel or save its settings.
 */
namespace LanleVia.Click2CAD.ViewModel.OptionsDialog
{
    public interface ISettingsViewModel
    {
        void CancelSettings();

        void SaveSettings();
    }
}
