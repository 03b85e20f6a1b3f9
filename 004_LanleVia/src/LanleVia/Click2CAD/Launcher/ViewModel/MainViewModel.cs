/*
 * View model for the launcher window. It exposes the product version and two checkbox states, and
 * it provides a start command that either runs the application or starts the installer. A second
 * command asks the common data service to save the main window handle.
 */
using System.Windows.Input;
using LanleVia.Click2CAD.Launcher.Model;
using LanleVia.Click2CAD.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Version = System.Version;

namespace LanleVia.Click2CAD.Launcher.ViewModel
{
  public class MainViewModel : ViewModelBase
  {
    #region Private fields

    private readonly IApplicationService applicationService;
    private readonly IInstallationService installationService;
    private readonly ICommonDataService commonDataService;
    private bool isInstallationChecked;
    /// <summary>
    /// Run is selected by default, so with no user change StartCommand launches the application.
    /// </summary>
    private bool isRunChecked = true;
    #endregion

    /// <summary>
    ///   Initializes a new instance of the MainViewModel class.
    /// </summary>
    public MainViewModel(IApplicationService applicationService, IInstallationService installationService, ICommonDataService commonDataService)
    {
      this.applicationService = applicationService;
      this.installationService = installationService;
      this.commonDataService = commonDataService;
      // Copied once at construction, so the bound version never changes afterwards.
      ProductVersion = applicationService.ProductVersion;
      StartCommand = new RelayCommand(Execute, false);
      SaveMainWindowHandleCommand = new RelayCommand(() => this.commonDataService.SaveMainWindowHandle());
    }

    public Version ProductVersion { get; }

    public ICommand StartCommand { get; }
    public ICommand SaveMainWindowHandleCommand { get; }

    public bool IsInstallationChecked { get => isInstallationChecked; set => Set(ref isInstallationChecked, value); }

    public bool IsRunChecked { get => isRunChecked; set => Set(ref isRunChecked, value); }

    /// <summary>
    /// Run takes precedence when both options are checked. When neither is checked, the command
    /// does nothing.
    /// </summary>
    private void Execute()
    {
      if (IsRunChecked)
        applicationService.StartApplication();
      else if (IsInstallationChecked)
        installationService.StartInstaller();
    }
  }
}
