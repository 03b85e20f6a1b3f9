/*
 * Holds an editable copy of the general settings for the options dialog. The constructor copies
 * each value from the IGeneralSettings wrapper into a backing field, and the properties let the
 * view change those copies. SaveSettings is what writes them back and persists them, while
 * CancelSettings restores them from the wrapper. Changing Language switches the localization
 * manager's language at once, before any save, so cancelling has to reassign it to undo the
 * switch. The token passed to the base class is the one OptionsDialogViewModel sends its save and
 * cancel notifications to.
 */
using System.Collections.Generic;
using System.Globalization;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.ViewModel.OptionsDialog;

namespace LanleVia.Click2CAD.ViewModel
{
   public class GeneralSettingsViewModel : SettingsViewModelBase
   {
      private readonly IApplicationService applicationService;

      private readonly ILocalizationManager localizationManager;

      private readonly IGeneralSettings settingsWrapper;

      private bool isAlwaysOnTopEnabled;

      private bool isAutomaticStartEnabled;

      private bool isAutomaticUpdateEnable;

      private bool isSystrayMinimalizationEnabled;

      private CultureInfo language;

      /// <summary>
      /// The values are read once here and are only refreshed from the wrapper again through
      /// CancelSettings.
      /// </summary>
      public GeneralSettingsViewModel(IGeneralSettings settingsWrapper, ILocalizationManager localizationManager, IApplicationService applicationService) : base($"{nameof(GeneralSettingsViewModel)}Token")
      {
         this.settingsWrapper = settingsWrapper;
         this.localizationManager = localizationManager;
         this.applicationService = applicationService;
         IsInstalledAssembly = this.applicationService.IsInstalledAssembly;
         isAlwaysOnTopEnabled = this.settingsWrapper.IsAlwaysOnTopEnabled;
         isAutomaticStartEnabled = this.settingsWrapper.IsAutomaticStartEnabled;
         isAutomaticUpdateEnable = this.settingsWrapper.IsAutomaticUpdateEnabled;
         isSystrayMinimalizationEnabled = this.settingsWrapper.IsSystrayMinimalizationEnabled;
         language = this.settingsWrapper.Language;
      }

      public bool IsInstalledAssembly { get; }

      /// <summary>
      /// Reads the localization manager on every get; nothing is cached.
      /// </summary>
      public IEnumerable<CultureInfo> Languages => localizationManager.Languages;

      public bool IsAlwaysOnTopEnabled
      {
         get => isAlwaysOnTopEnabled;
         set => Set(ref isAlwaysOnTopEnabled, value);
      }

      public bool IsAutomaticStartEnabled
      {
         get => isAutomaticStartEnabled;
         set => Set(ref isAutomaticStartEnabled, value);
      }

      public bool IsAutomaticUpdateEnabled
      {
         get => isAutomaticUpdateEnable;
         set => Set(ref isAutomaticUpdateEnable, value);
      }

      public bool IsSystrayMinimalizationEnabled
      {
         get => isSystrayMinimalizationEnabled;
         set => Set(ref isSystrayMinimalizationEnabled, value);
      }

      public CultureInfo Language
      {
         get => language;
         set
         {
            Set(ref language, value);
            // Applies the language immediately. CancelSettings reassigns the stored language
            // through this setter, which sets it back on the manager.
            localizationManager.CurrentLanguage = Language;
         }
      }

      public override void CancelSettings()
      {
         IsAlwaysOnTopEnabled = settingsWrapper.IsAlwaysOnTopEnabled;
         IsAutomaticStartEnabled = settingsWrapper.IsAutomaticStartEnabled;
         IsAutomaticUpdateEnabled = settingsWrapper.IsAutomaticUpdateEnabled;
         IsSystrayMinimalizationEnabled = settingsWrapper.IsSystrayMinimalizationEnabled;
         Language = settingsWrapper.Language;
      }

      public override void SaveSettings()
      {
         // Compares against the wrapper value before it is overwritten below, so the startup
         // registration changes only when the flag flips. For example, stored false and edited
         // true calls ChangeAutomaticStartup(true), while equal values skip the call.
         if (settingsWrapper.IsAutomaticStartEnabled != IsAutomaticStartEnabled)
         {
            applicationService.ChangeAutomaticStartup(IsAutomaticStartEnabled);
         }

         settingsWrapper.IsAlwaysOnTopEnabled = IsAlwaysOnTopEnabled;
         settingsWrapper.IsAutomaticStartEnabled = IsAutomaticStartEnabled;
         settingsWrapper.IsAutomaticUpdateEnabled = IsAutomaticUpdateEnabled;
         settingsWrapper.IsSystrayMinimalizationEnabled = IsSystrayMinimalizationEnabled;
         settingsWrapper.Language = Language;
         // Persists all five values in one call after they have been copied in.
         settingsWrapper.Save();
      }
   }
}
