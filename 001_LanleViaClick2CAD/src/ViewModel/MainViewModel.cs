/*
 * Exposes commands that open the options, update and about dialogs through injected services, save
 * the main window handle, and run an update check. The two settings properties read straight
 * through to the injected settings object, and its change notifications are re-raised here under
 * the same names so bindings refresh. The update check raises UpdateDetected only when automatic
 * updates are enabled and the changelog service returns text.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Settings;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace LanleVia.Click2CAD.ViewModel {
  public class MainViewModel : ViewModelBase {
    private readonly IAboutDialogService aboutDialogService;
    private readonly IApplicationDataService applicationDataService;
    private readonly IChangelogService changelogService;
    private readonly IOptionsDialogService optionsDialogService;
    private readonly IGeneralSettings settingsWrapper;
    private readonly IUpdateDialogService updateDialogService;

    public MainViewModel(IOptionsDialogService optionsDialogService,
        IUpdateDialogService updateDialogService, IAboutDialogService aboutDialogService,
        IGeneralSettings settingsWrapper, IChangelogService changelogService,
        IApplicationDataService applicationDataService, IApplicationService applicationService) {
      this.optionsDialogService = optionsDialogService;
      this.updateDialogService = updateDialogService;
      this.aboutDialogService = aboutDialogService;
      this.settingsWrapper = settingsWrapper;
      this.changelogService = changelogService;
      this.applicationDataService = applicationDataService;

      // Subscribing here lets bindings to the two read-through properties refresh when the
      // settings object changes.
      this.settingsWrapper.PropertyChanged += this.SettingsWrapperOnPropertyChanged;
      this.ShowOptionsDialogCommand = new RelayCommand(() => this.optionsDialogService.ShowDialog());
      this.ShowUpdateDialogCommand = new RelayCommand(() => this.updateDialogService.ShowDialog());
      this.ShowAboutDialogCommand = new RelayCommand(() => this.aboutDialogService.ShowDialog());
      this.CheckUpdateCommand = new RelayCommand(this.CheckUpdateCommandExecute);
      this.SaveMainWindowHandleCommand = new RelayCommand(() => this.applicationDataService.SaveMainWindowHandle());
      // The application service is not stored; its startup arguments are read once, at
      // construction.
      this.StartupArgs = applicationService.StartupArgs;
    }

    /// <summary>
    /// Raised with a null sender by CheckUpdateCommandExecute.
    /// </summary>
    public event EventHandler UpdateDetected;

    public ICommand CheckUpdateCommand { get; }

    public bool IsAlwaysOnTopEnabled => this.settingsWrapper.IsAlwaysOnTopEnabled;

    public bool IsSystrayMinimalizationEnabled => this.settingsWrapper.IsSystrayMinimalizationEnabled;

    public ICommand SaveMainWindowHandleCommand { get; }

    public ICommand ShowAboutDialogCommand { get; }

    public ICommand ShowOptionsDialogCommand { get; }

    public ICommand ShowUpdateDialogCommand { get; }

    public string[] StartupArgs { get; }

    /// <summary>
    /// As async void, any exception would escape the caller, so the catch swallows every failure,
    /// including a failed changelog fetch, and the check then simply raises nothing.
    /// </summary>
    private async void CheckUpdateCommandExecute() {
      try {
        // The && short-circuits, so with automatic updates off the changelog is never fetched;
        // with them on and an empty or null changelog, the result is false.
        var canBeUpdated = this.settingsWrapper.IsAutomaticUpdateEnabled
            && !string.IsNullOrEmpty(await this.changelogService.GetChangelogAsync());

        if (canBeUpdated) {
          this.UpdateDetected?.Invoke(null, EventArgs.Empty);
        }
      }
      catch {
        // Ignore exceptions
      }
    }

    /// <summary>
    /// Matches by name, so the settings object's property names must equal this class's names; any
    /// other name is ignored.
    /// </summary>
    private void SettingsWrapperOnPropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (e.PropertyName.Equals(nameof(this.IsAlwaysOnTopEnabled))) {
        this.RaisePropertyChanged(nameof(this.IsAlwaysOnTopEnabled));
      }

      if (e.PropertyName.Equals(nameof(this.IsSystrayMinimalizationEnabled))) {
        this.RaisePropertyChanged(nameof(this.IsSystrayMinimalizationEnabled));
      }
    }
  }
}
