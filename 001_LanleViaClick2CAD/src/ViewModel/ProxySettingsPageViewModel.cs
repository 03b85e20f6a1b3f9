/*
 * Backs the proxy settings page with two editable ProxySettingsViewModel instances, one for HTTP
 * and one for HTTPS, plus the UseHttpForHttps and UseSystemProxy flags, all loaded from
 * IProxySettings. The flags and proxy switches constrain each other. Enabling the system proxy
 * turns both proxies off, enabling UseHttpForHttps turns the HTTPS proxy off, and turning the HTTP
 * proxy off clears UseHttpForHttps. On a save notification both proxies are validated before
 * anything is written, and the outcome goes back through the notification's callback.
 */
using System;
using System.Windows.Input;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.ConnectionTest;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.ViewModel.OptionsDialog;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace LanleVia.Click2CAD.ViewModel
{
   public class ProxySettingsPageViewModel : SettingsViewModelBase
   {
      private readonly IConnectionTestService connectionTestService;

      private readonly ILocalizationManager localizationManager;

      private readonly IProxySettings settingsWrapper;

      private ProxySettingsViewModel http;

      private ProxySettingsViewModel https;

      private bool useHttpForHttps;

      private bool useSystemProxy;

      /// <summary>
      /// The token is built from ProxySettingsViewModel's name, not this class's. It is the token
      /// OptionsDialogViewModel sends proxy notifications to.
      /// </summary>
      public ProxySettingsPageViewModel(IProxySettings settingsWrapper, ILocalizationManager localizationManager, IConnectionTestService connectionTestService) : base($"{nameof(ProxySettingsViewModel)}Token")
      {
         this.settingsWrapper = settingsWrapper;
         this.localizationManager = localizationManager;
         this.connectionTestService = connectionTestService;

         http = new ProxySettingsViewModel(localizationManager)
         {
            IsUsingProxy = this.settingsWrapper.IsUsingProxyServer,
            ProxyAddress = this.settingsWrapper.ProxyAddress,
            ProxyPassword = this.settingsWrapper.ProxyPassword,
            ProxyPort = this.settingsWrapper.ProxyPort,
            ProxyUserName = this.settingsWrapper.ProxyUserName
         };

         https = new ProxySettingsViewModel(localizationManager)
         {
            IsUsingProxy = this.settingsWrapper.IsUsingHttpsProxyServer,
            ProxyAddress = this.settingsWrapper.HttpsProxyAddress,
            ProxyPassword = this.settingsWrapper.HttpsProxyPassword,
            ProxyPort = this.settingsWrapper.HttpsProxyPort,
            ProxyUserName = this.settingsWrapper.HttpsProxyUserName
         };

         // These assignments go through the setters, so stored values can already be adjusted
         // here. If UseHttpForHttps and the HTTPS proxy are both stored as on, the HTTPS proxy is
         // switched off. If UseSystemProxy is stored as on, both proxy switches are cleared.
         UseHttpForHttps = this.settingsWrapper.UseHttpForHttps;
         UseSystemProxy = this.settingsWrapper.UseSystemProxy;
         TestProxyCommand = new RelayCommand(TestProxyCommandExecute);

         // Subscribed only after the flags are loaded, so the constructor's own changes to
         // http.IsUsingProxy don't clear UseHttpForHttps. From here on, any change that leaves the
         // HTTP proxy off clears it.
         http.PropertyChanged += (sender, args) =>
         {
            if (args.PropertyName.Equals(nameof(http.IsUsingProxy), StringComparison.OrdinalIgnoreCase))
            {
               if (!http.IsUsingProxy)
               {
                  UseHttpForHttps = false;
               }
            }
         };
      }

      public string Error => null;

      public ICommand TestProxyCommand { get; }

      public ProxySettingsViewModel Http
      {
         get => http;
         set => Set(ref http, value);
      }

      public ProxySettingsViewModel Https
      {
         get => https;
         set => Set(ref https, value);
      }

      public bool UseHttpForHttps
      {
         get => useHttpForHttps;
         set
         {
            Set(ref useHttpForHttps, value);
            // True with the HTTPS proxy on switches that proxy off. In every other case the HTTPS
            // page is only told to refresh its bindings.
            if (https.IsUsingProxy && value)
            {
               https.IsUsingProxy = false;
            }
            else
            {
               https.RefreshBindings();
            }
         }
      }

      public bool UseSystemProxy
      {
         get => useSystemProxy;
         set
         {
            Set(ref useSystemProxy, value);
            // Only enabling has an effect. Disabling the system proxy leaves both proxy switches
            // off rather than restoring them.
            if (value)
            {
               http.IsUsingProxy = false;
               https.IsUsingProxy = false;
            }
         }
      }

      public override void CancelSettings()
      {
         // The flags are restored first because their setters can switch proxies off. The
         // IsUsingProxy assignments below run afterwards and leave the stored switches in place.
         // Restoring http.IsUsingProxy as false can still clear UseHttpForHttps through the
         // handler added in the constructor.
         UseHttpForHttps = settingsWrapper.UseHttpForHttps;
         UseSystemProxy = settingsWrapper.UseSystemProxy;

         http.IsUsingProxy = settingsWrapper.IsUsingProxyServer;
         http.ProxyAddress = settingsWrapper.ProxyAddress;
         http.ProxyPort = settingsWrapper.ProxyPort;
         http.ProxyUserName = settingsWrapper.ProxyUserName;
         http.ProxyPassword = settingsWrapper.ProxyPassword;

         https.IsUsingProxy = settingsWrapper.IsUsingHttpsProxyServer;
         https.ProxyAddress = settingsWrapper.HttpsProxyAddress;
         https.ProxyPort = settingsWrapper.HttpsProxyPort;
         https.ProxyUserName = settingsWrapper.HttpsProxyUserName;
         https.ProxyPassword = settingsWrapper.HttpsProxyPassword;
      }

      public override void SaveSettings()
      {
         CopySettingsToWrapper(settingsWrapper);
         settingsWrapper.Save();
      }

      protected override void OnNotificationReceived(ProgramNotification<SystemNotification> notification)
      {
         if (notification.Content == SystemNotification.SaveSettings)
         {
            // HTTP is validated first and HTTPS only when HTTP passes, so at most one message is
            // reported. An HTTP error hides any HTTPS error until it is fixed. A null or empty
            // result counts as valid.
            string errorMessage = http.Validate();
            errorMessage = string.IsNullOrEmpty(errorMessage) ? https.Validate() : errorMessage;

            if (!string.IsNullOrEmpty(errorMessage))
            {
               // On failure nothing is written to the wrapper, and the sender learns of it only
               // through the callback.
               notification.Execute(new ActionResult(ActionResultType.Failure, errorMessage));
               return;
            }

            SaveSettings();

            notification.Execute(new ActionResult(ActionResultType.Success));
         }

         if (notification.Content == SystemNotification.CancelSettings)
         {
            CancelSettings();
         }
      }

      /// <summary>
      /// Shared by SaveSettings and the proxy test, so both copy the same fields from the current
      /// edits.
      /// </summary>
      private void CopySettingsToWrapper(IProxySettings wrapper)
      {
         wrapper.UseHttpForHttps = UseHttpForHttps;
         wrapper.UseSystemProxy = UseSystemProxy;

         wrapper.IsUsingProxyServer = http.IsUsingProxy;
         wrapper.ProxyAddress = http.ProxyAddress;
         wrapper.ProxyPort = http.ProxyPort;
         wrapper.ProxyUserName = http.ProxyUserName;
         wrapper.ProxyPassword = http.ProxyPassword;

         wrapper.IsUsingHttpsProxyServer = https.IsUsingProxy;
         wrapper.HttpsProxyAddress = https.ProxyAddress;
         wrapper.HttpsProxyPort = https.ProxyPort;
         wrapper.HttpsProxyUserName = https.ProxyUserName;
         wrapper.HttpsProxyPassword = https.ProxyPassword;
      }

      /// <summary>
      /// The test runs on a fresh wrapper over a copy of the user settings holding the unsaved
      /// values, so the user can test before saving without changing the settings in effect.
      /// </summary>
      private void TestProxyCommandExecute()
      {
         ProxySettingsWrapper settingsWrapper = new ProxySettingsWrapper(new UserSettings());
         CopySettingsToWrapper(settingsWrapper);

         ConnectionTestDialogViewModel connectionTestDialogViewModel = new ConnectionTestDialogViewModel(connectionTestService, localizationManager, settingsWrapper);
         // Not awaited, so the test is already running when the dialog view model is sent under
         // OptionsDialogToken.
         connectionTestDialogViewModel.StartAsync();
         MessengerInstance.Send(new GenericMessage<ConnectionTestDialogViewModel>(connectionTestDialogViewModel), "OptionsDialogToken");
      }
   }
}
