/*
 * Tests the options dialog's pages by creating their view models directly and sending them
 * SaveSettings and CancelSettings over the Messenger on per-page tokens, as the dialog's OK and
 * Cancel do. Saved values are checked by reloading UserSettings and reading them through fresh
 * wrappers, and the proxy page reports through a callback whether it saved. Other tests check the
 * proxies that ProxySettingsWrapper hands out, that a proxy test followed by Cancel leaves the
 * saved settings in effect, and that clearing data empties the cache and the stored logins.
 * Results sent on the options dialog token are queued from construction until Dispose unregisters.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Model.SettingsServices;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.ViewModel;
using LanleVia.Click2CAD.ViewModel.OptionsDialog;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Jobs 5, 6 and 8: the options dialog's pages saved, cancelled and cleared as the dialog's
    /// OK and Cancel send them.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly Click2CadServices services = new Click2CadServices();
        /// <summary>
        /// The results the pages send on the options dialog token; the clear data test expects
        /// exactly one.
        /// </summary>
        private readonly ConcurrentQueue<NotificationMessage<ActionResultType>> results = new ConcurrentQueue<NotificationMessage<ActionResultType>>();

        public SettingsTests()
        {
            Messenger.Default.Register<NotificationMessage<ActionResultType>>(this, "OptionsDialogToken", this.results.Enqueue);
        }

        public void Dispose() => Messenger.Default.Unregister(this);

        /// <summary>
        /// What the options dialog's OK sends (its view model names a WPF window, so it cannot load
        /// here); the proxy page's callback says whether the dialog may close.
        /// </summary>
        private ActionResultType Save()
        {
            // Stays Success unless the proxy page's callback reports otherwise; the other pages'
            // results are not gathered.
            var result = ActionResultType.Success;
            // Each page listens on a token made from its view model's name plus Token.
            Messenger.Default.Send(new ProgramNotification<SystemNotification>(SystemNotification.SaveSettings), $"{nameof(GeneralSettingsViewModel)}Token");
            Messenger.Default.Send(new ProgramNotification<SystemNotification>(SystemNotification.SaveSettings, r => result = r.Type), $"{nameof(ProxySettingsViewModel)}Token");
            Messenger.Default.Send(new ProgramNotification<SystemNotification>(SystemNotification.SaveSettings), $"{nameof(ClearDataViewModel)}Token");
            return result;
        }

        private void Cancel()
        {
            // Cancel goes only to the general and proxy pages; the clear data page gets none.
            Messenger.Default.Send(new ProgramNotification<SystemNotification>(SystemNotification.CancelSettings), $"{nameof(GeneralSettingsViewModel)}Token");
            Messenger.Default.Send(new ProgramNotification<SystemNotification>(SystemNotification.CancelSettings), $"{nameof(ProxySettingsViewModel)}Token");
        }

        [Fact]
        public void GeneralSettingsAreSavedByOkAndRestoredByCancel()
        {
            var german = CultureInfo.GetCultureInfo("de");
            var page = new GeneralSettingsViewModel(this.services.Get<IGeneralSettings>(), LocalizationManager.Current, this.services.Get<IApplicationService>());

            page.IsAlwaysOnTopEnabled = true;
            page.IsAutomaticUpdateEnabled = false;
            page.Language = german;
            // The language applies at once, before any save.
            Assert.Equal(german, LocalizationManager.Current.CurrentLanguage);
            this.Save();

            // Reload drops the in-memory values, so the fresh wrapper reads what Save wrote.
            UserSettings.Default.Reload();
            var saved = new GeneralSettingsWrapper(this.services.Get<IApplicationService>());
            Assert.True(saved.IsAlwaysOnTopEnabled);
            Assert.False(saved.IsAutomaticUpdateEnabled);
            Assert.Equal(german, saved.Language);

            page.IsAlwaysOnTopEnabled = false;
            page.Language = CultureInfo.GetCultureInfo("en");
            // Cancel restores the saved values on the page and puts the saved language back on the
            // localization manager.
            this.Cancel();
            Assert.True(page.IsAlwaysOnTopEnabled);
            Assert.Equal(german, LocalizationManager.Current.CurrentLanguage);
        }

        [Fact]
        public void ProxySettingsAreSavedWithTheirPasswordEncryptedAndInvalidOnesAreRefused()
        {
            var page = new ProxySettingsPageViewModel(this.services.Get<IProxySettings>(), LocalizationManager.Current, this.services.Get<Click2CAD.Model.ConnectionTest.IConnectionTestService>());
            page.Http.IsUsingProxy = true;
            page.Http.ProxyAddress = "proxy.local";
            page.Http.ProxyPort = 3128;
            page.Http.ProxyUserName = "proxyuser";
            // The password reads back through the wrapper, but the raw stored setting does not
            // contain the text.
            page.Http.ProxyPassword = "secret-password".ToSecureString();
            Assert.Equal(ActionResultType.Success, this.Save());

            UserSettings.Default.Reload();
            var saved = new ProxySettingsWrapper();
            Assert.True(saved.IsUsingProxyServer);
            Assert.False(saved.UseSystemProxy);
            Assert.Equal("proxy.local", saved.ProxyAddress);
            Assert.Equal(3128, saved.ProxyPort);
            Assert.Equal("secret-password", saved.ProxyPassword.ToInsecureString());
            Assert.DoesNotContain("secret", UserSettings.Default.ProxyPassword);

            page.Http.ProxyPort = 70000;
            // 70000 is above 65535, so saving fails and the stored port stays 3128.
            Assert.Equal(ActionResultType.Failure, this.Save());
            Assert.Equal(3128, new ProxySettingsWrapper().ProxyPort);
        }

        [Fact]
        public void ProxyRulesFollowTheSettings()
        {
            var settings = new ProxySettingsWrapper { UseSystemProxy = false };
            // With neither the system proxy nor a proxy server, there is no HTTP proxy.
            Assert.Null(settings.GetHttpProxy());

            settings.IsUsingProxyServer = true;
            settings.ProxyAddress = "proxy.local";
            settings.ProxyPort = 8080;
            settings.UseHttpForHttps = true;
            // With UseHttpForHttps, https addresses go through the http proxy.
            Assert.Equal(new Uri("http://proxy.local:8080/"), settings.GetHttpsProxy().GetProxy(new Uri("https://update.example/")));

            settings.UseHttpForHttps = false;
            Assert.Null(settings.GetHttpsProxy());
            settings.IsUsingHttpsProxyServer = true;
            settings.HttpsProxyAddress = "secure.local";
            settings.HttpsProxyPort = 8443;
            // The probe shows that the web client picks each request's proxy by its scheme: http
            // goes to proxy.local and https to secure.local.
            var client = new ProxyProbe(this.services.Get<ICredentialCache>(), settings);
            Assert.Equal(new Uri("http://proxy.local:8080/"), client.ProxyFor(new Uri("http://update.example/")));
            Assert.Equal(new Uri("http://secure.local:8443/"), client.ProxyFor(new Uri("https://update.example/")));

            // An address with a space, a missing port and the port 65536 each throw with their own
            // error code.
            settings.ProxyAddress = "bad host";
            Assert.Equal(TestErrorCode.HostError, Assert.Throws<ProxyConfigurationException>(() => settings.GetHttpProxy()).ErrorCode);
            settings.ProxyAddress = "proxy.local";
            settings.ProxyPort = null;
            Assert.Equal(TestErrorCode.PortError, Assert.Throws<ProxyConfigurationException>(() => settings.GetHttpProxy()).ErrorCode);
            settings.ProxyPort = 65536;
            Assert.Equal(TestErrorCode.PortOutOfRange, Assert.Throws<ProxyConfigurationException>(() => settings.GetHttpProxy()).ErrorCode);

            // With the system proxy on, a proxy comes back even though port 65536 is still set.
            settings.UseSystemProxy = true;
            Assert.NotNull(settings.GetHttpProxy());
        }

        [Fact]
        public void ProxyTestThenCancelLeavesTheSavedSettingsInEffect()
        {
            var settings = this.services.Get<IProxySettings>();
            var page = new ProxySettingsPageViewModel(settings, LocalizationManager.Current, this.services.Get<Click2CAD.Model.ConnectionTest.IConnectionTestService>());
            page.Http.IsUsingProxy = true;
            page.Http.ProxyAddress = "unsaved.local";
            page.Http.ProxyPort = 3128;

            // The test runs on the page's unsaved values, and Cancel then reverts both the page
            // and the settings.
            page.TestProxyCommand.Execute(null);
            this.Cancel();

            Assert.False(page.Http.IsUsingProxy);
            Assert.False(settings.IsUsingProxyServer);
            Assert.NotEqual("unsaved.local", settings.ProxyAddress);
        }

        [Fact]
        public void ClearDataEmptiesTheCacheAndForgetsSavedLogins()
        {
            var dataService = (ApplicationDataService)this.services.Get<IApplicationDataService>();
            File.WriteAllText(Path.Combine(dataService.GetAppCachePath(), "artifact.dll"), "x");
            var cache = this.services.Get<ICredentialCache>();
            var server = new Uri("http://127.0.0.1/");
            cache.AddOrUpdate(server, "Basic", new NetworkCredential("user", "pw"), true);
            // Saved so that the stored settings hold the login before the page clears it.
            cache.Save();

            var page = new ClearDataViewModel(dataService, cache, LocalizationManager.Current, this.services.Get<IClearDataSettingsWrapper>())
            {
                ClearCache = true,
                ClearLogins = true
            };
            page.ClearCommand.Execute(null);

            Assert.True(dataService.IsCacheEmpty());
            Assert.Null(cache.GetCredential(server, "Basic"));
            // A new cache reading the stored settings finds nothing, so the login is gone from
            // storage and not just from memory.
            Assert.Null(new PersistentCredentialCache(new SettingsCredentialStorageService(new AuthenticationSettingsWrapper())).GetCredential(server, "Basic"));
            // Clearing sends exactly one Success result on the options dialog token.
            Assert.Equal(ActionResultType.Success, Assert.Single(this.results).Content);
        }

        /// <summary>
        /// Asks the web client which proxy it gives a request.
        /// </summary>
        private sealed class ProxyProbe : ProxyWebClient
        {
            public ProxyProbe(ICredentialCache credentialCache, IProxySettings proxySettings)
                : base(credentialCache, null, proxySettings)
            {
            }

            /// <summary>
            /// Builds the request the client would send and asks its proxy which address it uses
            /// for that request.
            /// </summary>
            public Uri ProxyFor(Uri address) => this.GetWebRequest(address).Proxy.GetProxy(address);
        }
    }
}
