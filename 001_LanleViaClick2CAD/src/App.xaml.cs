/*
 * Starts the WPF application: it sets up the dispatcher helper, registers the message box manager,
 * passes the command-line arguments to the application service and picks the UI language. Language
 * setup must finish before the main window localizes any text. CloseApplication exits with a
 * dedicated code, which MainWindow checks so that it can skip its close confirmation.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.ViewModel;
using GalaSoft.MvvmLight.Threading;
using CommonServiceLocator;

namespace LanleVia.Click2CAD
{
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Exit code passed to Shutdown by CloseApplication. MainWindow.OnClosing compares
        /// Environment.ExitCode with it to skip the confirmation prompt.
        /// </summary>
        public static int InternalCloseExitCode = 555;

        /// <summary>
        /// The static constructor runs before any App instance exists, so DispatcherHelper is
        /// initialized on the thread that creates the application.
        /// </summary>
        static App()
        {
            DispatcherHelper.Initialize();
        }

        public static void CloseApplication()
        {
            Current.Shutdown(InternalCloseExitCode);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            MessageBoxManager.Current.Unregister();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // trigger static constructor of ViewModelLocator
            RuntimeHelpers.RunClassConstructor(typeof(ViewModelLocator).TypeHandle);

            // Runs after the ViewModelLocator class constructor and before Register and the
            // application service lookup, so the language is set before any later startup step.
            SetApplicationLanguage();

            MessageBoxManager.Current.Register();

            var applicationService = ServiceLocator.Current.GetInstance<IApplicationService>();
            applicationService.StartupArgs = e.Args;
        }

        private void SetApplicationLanguage()
        {
            var localizationProviderFactory = ServiceLocator.Current.GetInstance<ILocalizationProviderFactory>();
            var localizationProviders = localizationProviderFactory.GetLocalizationProviders().ToArray();

            // With no providers there is nothing to localize against, so startup stops with an
            // exception.
            if (localizationProviders.Length == 0)
            {
                throw new Exception("Language dicionary not found.");
            }

            LocalizationManager.SetLocalizationProviders(localizationProviders);

            var generalSettings = ServiceLocator.Current.GetInstance<IGeneralSettings>();
            
            // Apply default language if user didn't select any
            if (Equals(generalSettings.Language, CultureInfo.InvariantCulture))
            {
                // InvariantCulture means no saved choice. The fallback tries the exact UI culture,
                // then its parent, then the provider default. For example, with de-AT unsupported
                // but de supported, de is chosen.
                generalSettings.Language =
                    LocalizationManager.Current.IsSupported(CultureInfo.CurrentUICulture)
                        ? CultureInfo.CurrentUICulture
                        : LocalizationManager.Current.IsSupported(CultureInfo.CurrentUICulture.Parent)
                            ? CultureInfo.CurrentUICulture.Parent
                            : LocalizationManager.Current.DefaultLanguage;
            }

            LocalizationManager.Current.CurrentLanguage = generalSettings.Language;
        }
    }
}
