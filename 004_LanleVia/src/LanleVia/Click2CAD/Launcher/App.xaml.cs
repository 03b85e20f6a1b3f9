/*
 * Application startup sets up the UI dispatcher, forces service registration, and acts on the
 * /update, /i and /p flags by starting the installer or the main application. It then picks the UI
 * language from the registered localization providers.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using LanleVia.Click2CAD.Launcher.Model;
using LanleVia.Click2CAD.Launcher.ViewModel;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Settings.Providers;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Threading;
using StartupEventArgs = System.Windows.StartupEventArgs;

namespace LanleVia.Click2CAD.Launcher
{
  /// <summary>
  ///   Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    /// <summary>
    /// DispatcherHelper.Initialize captures the current dispatcher, so it must run on the UI thread
    /// before any view model uses DispatcherHelper.
    /// </summary>
    static App()
    {
      DispatcherHelper.Initialize();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      // Forces ViewModelLocator's static constructor to run, so ServiceLocator.Current is set and
      // the services are registered before GetInstance is called below.
      RuntimeHelpers.RunClassConstructor(typeof(ViewModelLocator).TypeHandle);

      // The flag checks are independent and not chained with else. Each service call requests
      // Shutdown, but that returns, so the later checks and SetApplicationLanguage still run.
      if (e.Args.Contains("/update"))
      {
        var service = ServiceLocator.Current.GetInstance<IInstallationService>();
        service.StartInstaller();
      }

      if (e.Args.Contains("/i"))
      {
        var service = ServiceLocator.Current.GetInstance<IInstallationService>();
        service.StartInstaller(new CommandLineService().CommandLine);
      }

      if (e.Args.Contains("/p"))
      {
        var service = ServiceLocator.Current.GetInstance<IApplicationService>();
        service.StartApplication(new CommandLineService().CommandLine);
      }

      SetApplicationLanguage();
    }

    private void SetApplicationLanguage()
    {
      var localizationProviderFactory = ServiceLocator.Current.GetInstance<ILocalizationProviderFactory>();
      ILocalizationProvider[] localizationProviders = localizationProviderFactory.GetLocalizationProviders().ToArray();
      // Throws when no providers exist, because LocalizationManager needs at least one dictionary.
      if (localizationProviders.Length == 0)
        throw new Exception("Language dicionary not found.");
      LocalizationManager.SetLocalizationProviders(localizationProviders);

      // Falls back from the exact UI culture to its parent, and then to the default. For example,
      // de-AT is unsupported but de is supported, so de is chosen.
      CultureInfo language = LocalizationManager.Current.IsSupported(CultureInfo.CurrentUICulture) ? CultureInfo.CurrentUICulture :
        LocalizationManager.Current.IsSupported(CultureInfo.CurrentUICulture.Parent) ? CultureInfo.CurrentUICulture.Parent :
        LocalizationManager.Current.DefaultLanguage;
      LocalizationManager.Current.CurrentLanguage = language;
    }
  }
}
