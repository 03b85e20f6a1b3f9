using LanleVia.Click2CAD.Launcher.Model;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Localization.Xml;
using LanleVia.Click2CAD.Model;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using SystemWrapper.IO;
using ICommonDataService = LanleVia.Click2CAD.Model.ICommonDataService;

namespace LanleVia.Click2CAD.Launcher.ViewModel
{
  /// <summary>
  ///   This class contains static references to all the view models in the
  ///   application and provides an entry point for the bindings.
  /// </summary>
  public class ViewModelLocator
  {
    /// <summary>
    ///   Initializes a new instance of the ViewModelLocator class.
    /// </summary>
    static ViewModelLocator()
    {
      // The service locator must point at SimpleIoc before any registration is resolved, since App
      // resolves services through ServiceLocator.Current.
      ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

      SimpleIoc.Default.Register<IDirectoryWrap, DirectoryWrap>();

      SimpleIoc.Default.Register<IFileWrap, FileWrap>();

      // ICommonDataService is registered here and again below with the same mapping.
      SimpleIoc.Default.Register<ICommonDataService, CommonDataService>();

      SimpleIoc.Default.Register<IInstallationService, InstallationService>();

      SimpleIoc.Default.Register<IApplicationService, ApplicationService>();

      SimpleIoc.Default.Register<ICommonDataService, CommonDataService>();

      SimpleIoc.Default.Register<ILocalizationProviderFactory, XmlLocalizationProviderFactory>();

      // MainViewModel gets its three services injected by SimpleIoc from the registrations above.
      SimpleIoc.Default.Register<MainViewModel>();
      
    }

    /// <summary>
    ///   Gets the Main property.
    /// </summary>
    public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

    /// <summary>
    ///   Cleans up all the resources.
    /// </summary>
    public static void Cleanup()
    {
    }
  }
}
