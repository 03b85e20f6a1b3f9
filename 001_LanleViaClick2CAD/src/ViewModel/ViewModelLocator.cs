/*
 * Fills the shared SimpleIoc container once, in a static constructor, and exposes view models as
 * properties that resolve them through ServiceLocator for XAML bindings. The static constructor
 * runs before the first instance is created or the first static member is used. An exception
 * thrown during registration therefore surfaces as a type initialization error. Most entries map
 * an interface to a concrete type. A few use factories that return existing singletons or objects
 * loaded from the executable and resources. The request pipeline is built from the ordered steps
 * in ConfigurePipeline.
 */
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Localization.Xml;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Model.ClipboardServices;
using LanleVia.Click2CAD.Model.ConnectionTest;
using LanleVia.Click2CAD.Model.DirectInsertServices;
using LanleVia.Click2CAD.Model.SettingsServices;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.Utilities.Wrappers;
using LanleVia.Click2CAD.ViewModel.OptionsDialog;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using SystemWrapper.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;

namespace LanleVia.Click2CAD.ViewModel
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // Points CommonServiceLocator at SimpleIoc.Default, so that ServiceLocator.Current and
            // direct SimpleIoc calls resolve from the same container.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<IDirectoryWrap, DirectoryWrap>();
            SimpleIoc.Default.Register<IFileWrap, FileWrap>();

            SimpleIoc.Default.Register<IOptionsDialogService, OptionsDialogService>();
            SimpleIoc.Default.Register<IUpdateDialogService, UpdateDialogService>();
            SimpleIoc.Default.Register<IAboutDialogService, AboutDialogService>();
            SimpleIoc.Default.Register<IUpdateService, Model.UpdateService>();
            SimpleIoc.Default.Register<IChangelogService, ChangelogService>();
            SimpleIoc.Default.Register<IApplicationService, ApplicationService>();
            SimpleIoc.Default.Register<IShortcutService, ShortcutService>();
            // These factories hand back instances exposed by ClipboardWatcher.Instance and
            // LocalizationManager.Current. The container does not construct them.
            SimpleIoc.Default.Register<IClipboardWatcher>(() => ClipboardWatcher.Instance);
            SimpleIoc.Default.Register<ITokenMonitor, ClipboardTokenMonitor>();
            SimpleIoc.Default.Register<IApplicationDataService, ApplicationDataService>();

            SimpleIoc.Default.Register<IGeneralSettings, GeneralSettingsWrapper>();
            SimpleIoc.Default.Register<IProxySettings, ProxySettingsWrapper>();
            SimpleIoc.Default.Register<ICommonDataService, CommonDataService>();

            SimpleIoc.Default.Register<ILocalizationProviderFactory, XmlLocalizationProviderFactory>();
            SimpleIoc.Default.Register<ILocalizationManager>(() => LocalizationManager.Current);

            SimpleIoc.Default.Register<IProxyWebClientFacory, ProxyWebClientFacory>();
            SimpleIoc.Default.Register<IArtifactWebClientFacory, ArtifactWebClientFacory>();
            SimpleIoc.Default.Register<IZipFileWrap, ZipFileWrap>();

            SimpleIoc.Default.Register<IAuthDetailsProvider, LoginDialogAuthDetailsProvider>();
            SimpleIoc.Default.Register<ICredentialStorageService, SettingsCredentialStorageService>();
            SimpleIoc.Default.Register<IAuthenticationSettingsWrapper, AuthenticationSettingsWrapper>();
            SimpleIoc.Default.Register<ICredentialCache, PersistentCredentialCache>();
            SimpleIoc.Default.Register<IClearDataSettingsWrapper, ClearDataSettingsWrapper>();

            SimpleIoc.Default.Register<IConnectionTestService, ConnectionTestService>();
            SimpleIoc.Default.Register<ISettingsFileParser, SettingsFileParser>();
            
            SimpleIoc.Default.Register<IProcessWrap, ProcessWrap>();

            // The true argument makes SimpleIoc create the instance immediately. The certificate
            // is read from the running assembly's file and the key is parsed from the embedded
            // resource while the static constructor runs. Because of this, a failure in either one
            // breaks the whole class.
            SimpleIoc.Default.Register<X509Certificate2>(() => X509Certificate2Helper.LoadFromExecutable(Assembly.GetExecutingAssembly().Location), true);
            SimpleIoc.Default.Register<RSA>(() => RSAHelper.LoadFromXml(Resources.public_key), true);
            // The builder receives the same container as a service provider when it creates the
            // RequestPipeline.
            SimpleIoc.Default.Register<IRequestPipeline>(() => new PipelineBuilder()
                                             .UseConfiguration(ConfigurePipeline)
                                             .Build<RequestPipeline>(ServiceLocator.Current));

            // View models are registered by concrete type, and SimpleIoc fills their constructor
            // parameters from the registrations above. ClearDataViewModel, for example, receives
            // the data service, credential cache, localization manager and clear-data settings
            // registered earlier.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<DownloaderViewModel>();
            SimpleIoc.Default.Register<OptionsDialogViewModel>();
            SimpleIoc.Default.Register<GeneralSettingsViewModel>();
            SimpleIoc.Default.Register<ProxySettingsPageViewModel>();
            SimpleIoc.Default.Register<UpdateDialogViewModel>();
            SimpleIoc.Default.Register<AboutDialogViewModel>();
            SimpleIoc.Default.Register<ClearDataViewModel>();
        }

        private static IPipelineBuilder ConfigurePipeline(IPipelineBuilder builder)
        {
            // Steps are added in this sequence: confirmation and token checks, then version check,
            // download, file mapping, decompression, verification, and finally insertion. Moving a
            // call changes the order in which the builder receives the steps.
            builder.UseAsyncHttpConfirmation();
            builder.UseTokenVerification();
            builder.UseArtifactVersionVerification();
            builder.UseDownloader();
            builder.UseFileMapping();
            builder.UseZipFileDecompression();
            builder.UseArtifactVerification();
            builder.UseInsertion();

            return builder;
        }

        /// <summary>
        /// Each property asks the container on every read. With SimpleIoc's default behaviour,
        /// repeated reads return the same cached instance.
        /// </summary>
        public AboutDialogViewModel AboutDialog => ServiceLocator.Current.GetInstance<AboutDialogViewModel>();
        public DownloaderViewModel Downloader
        {
            get
            {
                // The pipeline is resolved and discarded so that it is built before the downloader
                // view model is returned.
                _ = ServiceLocator.Current.GetInstance<IRequestPipeline>();
                return ServiceLocator.Current.GetInstance<DownloaderViewModel>();
            }
        }

        public GeneralSettingsViewModel GeneralSettingsViewModel => ServiceLocator.Current.GetInstance<GeneralSettingsViewModel>();
        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();
        public OptionsDialogViewModel OptionsDialog => ServiceLocator.Current.GetInstance<OptionsDialogViewModel>();
        public ProxySettingsPageViewModel ProxySettingsPageViewModel => ServiceLocator.Current.GetInstance<ProxySettingsPageViewModel>();
        public UpdateDialogViewModel UpdateDialog => ServiceLocator.Current.GetInstance<UpdateDialogViewModel>();
        public ClearDataViewModel ClearDataViewModel => ServiceLocator.Current.GetInstance<ClearDataViewModel>();
        /// <summary>
        /// Cleanup performs no work, and calling it only triggers the static constructor if that
        /// has not yet run.
        /// </summary>
        public static void Cleanup() { }
    }
}
