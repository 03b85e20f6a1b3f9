/*
 * Exposes two stored flags, ClearCache and ClearLogins, through the base Get and Set, which raise
 * change notices only when a value actually changes.
 */
namespace LanleVia.Click2CAD.Model.SettingsServices
{
    public class ClearDataSettingsWrapper : SettingsWrapperBase, IClearDataSettingsWrapper
    {
        public bool ClearCache
        {
            get => Get<bool>(nameof(ClearCache));
            set => Set(value);
        }

        public bool ClearLogins
        {
            get => Get<bool>(nameof(ClearLogins));
            set => Set(value);
        }
    }
}
