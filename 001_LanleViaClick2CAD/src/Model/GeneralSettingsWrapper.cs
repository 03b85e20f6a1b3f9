/*
 * Exposes the general user preferences as bindable properties. Each property reads and writes the
 * shared UserSettings store directly. Unlike the base Set method, these setters raise
 * PropertyChanged even when the value is unchanged. The constructor brings the stored
 * automatic-start flag into line with the system state.
 */
using LanleVia.Click2CAD.Settings;
using System.Globalization;

namespace LanleVia.Click2CAD.Model
{
    public class GeneralSettingsWrapper : SettingsWrapperBase, IGeneralSettings
    {
        public GeneralSettingsWrapper(IApplicationService applicationService)
        {
            // Stored as true only when automatic startup is registered and the assembly is the
            // installed copy. A user flag of true on a build that is not installed is turned off
            // here, in memory only until Save.
            IsAutomaticStartEnabled = applicationService.IsAutomaticStartupEnabled() && applicationService.IsInstalledAssembly;
        }

        public bool IsAlwaysOnTopEnabled
        {
            get => UserSettingsService.IsAlwaysOnTopEnabled;
            // Writes straight to the settings store and notifies, with no equality check; the
            // other setters in this class follow the same pattern.
            set
            {
                UserSettingsService.IsAlwaysOnTopEnabled = value;
                OnPropertyChanged(nameof(IsAlwaysOnTopEnabled));
            }
        }

        public bool IsAutomaticStartEnabled
        {
            get => UserSettingsService.IsAutomaticStartEnabled;
            set
            {
                UserSettingsService.IsAutomaticStartEnabled = value;
                OnPropertyChanged(nameof(IsAutomaticStartEnabled));
            }
        }

        public bool IsAutomaticUpdateEnabled
        {
            get => UserSettingsService.IsAutomaticUpdateEnabled;
            set
            {
                UserSettingsService.IsAutomaticUpdateEnabled = value;
                OnPropertyChanged(nameof(IsAutomaticUpdateEnabled));
            }
        }

        public bool IsSystrayMinimalizationEnabled
        {
            get => UserSettingsService.IsSystrayMinimalizationEnabled;
            set
            {
                UserSettingsService.IsSystrayMinimalizationEnabled = value;
                OnPropertyChanged(nameof(IsSystrayMinimalizationEnabled));
            }
        }

        public CultureInfo Language
        {
            get => UserSettingsService.Language;
            set
            {
                UserSettingsService.Language = value;
                OnPropertyChanged(nameof(Language));
            }
        }
    }
}
