/*
 * Checks login retries, proxy logins, the update check and the update download against local
 * TestServers. Each test gets a fresh Click2CadServices and server; the constructor points the
 * changelog and update URLs at the server, and tests fill the two format items with the product
 * name and version when they add routes. Answers to login prompts come from FakeLogin, and every
 * prompt is recorded in Asked. Check runs the dialog's update command and waits until it leaves
 * Checking, which is how the dialog tests read its outcome.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Model.SettingsServices;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.ViewModel;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Jobs 4, 9 and 10: the server login, the update check and the update dialog against a local
    /// server that the settings point at.
    /// </summary>
    public class WebTests : IDisposable
    {
        private readonly Click2CadServices services = new Click2CadServices();
        private readonly TestServer server = new TestServer();

        public WebTests()
        {
            // Settings is reached through the type, not this instance, so the server's URLs apply
            // to every service built afterwards in this process.
            var settings = Click2CadServices.Settings;
            settings["ChangelogUrl"] = this.server.Url("changelog/{0}/{1}");
            settings["UpdateUrl"] = this.server.Url("download/{0}/{1}");
        }

        public void Dispose() => this.server.Dispose();

        [Fact]
        public void UnauthorizedRequestAsksForALoginRetriesAndRemembersIt()
        {
            var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pw"));
            this.server.Routes["secure.txt"] = context =>
            {
                // Any request without the expected header gets 401 with a Basic challenge, which
                // makes the client prompt for a login and retry.
                if (context.Request.Headers["Authorization"] != expected)
                {
                    context.Response.StatusCode = 401;
                    context.Response.Headers["WWW-Authenticate"] = "Basic realm=\"Click2CAD\"";
                    return;
                }

                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("granted"), 0, 7);
            };
            this.services.Login.Answer = Click2CadServices.FakeLogin.Details("user", "pw", true);

            using (var client = this.services.Get<IProxyWebClientFacory>().New())
                Assert.Equal("granted", client.DownloadStringTaskAsync(this.server.Url("secure.txt")).Result);

            // Exactly one prompt, labelled with the server's host; a second prompt would mean the
            // retry ignored the answer.
            Assert.Equal("Server 127.0.0.1", Assert.Single(this.services.Login.Asked));
            // The password must not be stored as a quoted plain string, yet a new cache built over
            // the same settings storage must still return it.
            Assert.DoesNotContain("\"pw\"", UserSettings.Default.Credentials);
            var reloaded = new PersistentCredentialCache(new SettingsCredentialStorageService(new AuthenticationSettingsWrapper()));
            Assert.Equal("pw", reloaded.GetCredential(new Uri(this.server.Url("secure.txt")), "Basic").Password);

            // A services instance with no login answer given: the 401 surfaces as a WebException
            // wrapped in an AggregateException by Result.
            var unanswered = new Click2CadServices();
            using (var client = unanswered.Get<IProxyWebClientFacory>().New())
            {
                var error = Assert.Throws<AggregateException>(() => client.DownloadStringTaskAsync(this.server.Url("secure.txt")).Result);
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)((WebException)error.InnerException).Response).StatusCode);
            }
        }

        [Fact]
        public void ProxyLoginGivenAfterA407IsTheOneTheRetryUses()
        {
            // The proxy must accept request lines for other hosts, as a client sends them through
            // a proxy.
            using (var proxy = new TestServer(anyHost: true))
            {
                var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("proxyuser:right"));
                proxy.Routes["file.txt"] = context =>
                {
                    if (context.Request.Headers["Proxy-Authorization"] != expected)
                    {
                        context.Response.StatusCode = 407;
                        context.Response.Headers["Proxy-Authenticate"] = "Basic realm=\"proxy\"";
                        return;
                    }

                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("granted"), 0, 7);
                };
                // The saved proxy login has the wrong password, so the first try gets 407; the
                // prompt then answers with the right one, and the test checks that the retry uses
                // the prompted password and not the saved one.
                new ProxySettingsWrapper { UseSystemProxy = false, IsUsingProxyServer = true, ProxyAddress = "127.0.0.1", ProxyPort = proxy.Port, ProxyUserName = "proxyuser", ProxyPassword = "wrong".ToSecureString() }.Save();
                this.services.Login.Answer = Click2CadServices.FakeLogin.Details("proxyuser", "right", false);

                using (var client = this.services.Get<IProxyWebClientFacory>().New())
                {
                    // The host is never contacted; the proxy gets the request and routes it by the
                    // path file.txt.
                    var download = client.DownloadStringTaskAsync("http://update.example/file.txt");
                    // A bounded wait, so a retry loop fails the test instead of hanging it.
                    Assert.True(download.Wait(TimeSpan.FromSeconds(30)));
                    Assert.Equal("granted", download.Result);
                }

                Assert.Equal("Proxy 127.0.0.1", Assert.Single(this.services.Login.Asked));
            }
        }

        [Fact]
        public void ServedChangelogRaisesUpdateDetected()
        {
            var applicationService = this.services.Get<IApplicationService>();
            this.server.Serve($"changelog/{applicationService.LegacyProductName}/{applicationService.ProductVersion}", ChangelogText);
            var main = new MainViewModel(null, null, null, this.services.Get<IGeneralSettings>(), this.services.Get<IChangelogService>(), this.services.Get<IApplicationDataService>(), applicationService);
            var detected = new ManualResetEventSlim();
            // The event may be raised on another thread, so it sets a handle that the test waits
            // on for up to 10 s.
            main.UpdateDetected += (sender, e) => detected.Set();

            main.CheckUpdateCommand.Execute(null);

            Assert.True(detected.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void UpdateDialogShowsTheUpdateNoUpdateOrTheError()
        {
            var applicationService = this.services.Get<IApplicationService>();
            var path = $"changelog/{applicationService.LegacyProductName}/{applicationService.ProductVersion}";
            var dialog = new UpdateDialogViewModel(this.services.Get<IChangelogService>(), this.services.Get<IUpdateService>(), applicationService);

            this.server.Serve(path, ChangelogText);
            // The served changelog lists 2.1.0, so an update is found and its version shown.
            Assert.Equal(UpdaterState.UpdateAvailable, Check(dialog));
            Assert.Equal("2.1.0", dialog.UpdateVersion);

            // Without the route the server answers 404, which must give NoUpdate; the 500 below
            // must give ChangelogError.
            this.server.Routes.TryRemove(path, out _);
            Assert.Equal(UpdaterState.NoUpdate, Check(dialog));

            this.server.Routes[path] = context => context.Response.StatusCode = 500;
            Assert.Equal(UpdaterState.ChangelogError, Check(dialog));
        }

        [Fact]
        public void UpdateChangelogViewLeavesNoUpdateWhenTheNextCheckFindsAnUpdate()
        {
            // The XAML is read from the source tree, relative to this test file's directory.
            var xaml = XDocument.Load(SourcePath("../../001_LanleViaClick2CAD/src/View/UpdateChangelogView.xaml"));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Collects the x:Name of every VisualState the view declares.
            var states = xaml.Descendants().Where(e => e.Name.LocalName == "VisualState").Select(e => (string)e.Attribute(x + "Name")).ToList();
            var applicationService = this.services.Get<IApplicationService>();
            var dialog = new UpdateDialogViewModel(this.services.Get<IChangelogService>(), this.services.Get<IUpdateService>(), applicationService);
            var viewState = string.Empty;
            dialog.PropertyChanged += (sender, e) =>
            {
                // As VisualStateManager.GoToElementState: a state the view does not hold leaves the view as it is.
                if (e.PropertyName == nameof(dialog.State) && states.Contains(dialog.State.ToString()))
                {
                    viewState = dialog.State.ToString();
                }
            };

            // With no route, the first check ends in NoUpdate, a state the view holds.
            Assert.Equal(UpdaterState.NoUpdate, Check(dialog));
            Assert.Equal("NoUpdate", viewState);

            this.server.Serve($"changelog/{applicationService.LegacyProductName}/{applicationService.ProductVersion}", ChangelogText);
            Assert.Equal(UpdaterState.UpdateAvailable, Check(dialog));
            // If the view had no state named like UpdateAvailable, viewState would stay "NoUpdate"
            // and this would fail.
            Assert.NotEqual("NoUpdate", viewState);
        }

        [Fact]
        public void UpdateDownloadIsSavedUnderItsServedNameAndTheUpdaterIsEmbedded()
        {
            var applicationService = this.services.Get<IApplicationService>();
            // 100000 zero bytes; only the length is checked.
            var content = new byte[100000];
            this.server.Serve($"download/{applicationService.LegacyProductName}/{applicationService.ProductVersion}", content, new System.Collections.Generic.Dictionary<string, string>
            {
                ["Content-Disposition"] = "attachment; filename=\"Click2CAD_2.1.0.msi\""
            });
            var reported = 0;

            // SynchronousProgress reports on the calling thread, so reported is final once Result
            // returns; Math.Max keeps the highest value.
            var path = this.services.Get<IUpdateService>().DownloadUpdateAsync(new SynchronousProgress(p => reported = Math.Max(reported, p.Progress)), CancellationToken.None).Result;

            // The name comes from Content-Disposition, not from the URL, whose last segment is the
            // version.
            Assert.Equal("Click2CAD_2.1.0.msi", Path.GetFileName(path));
            Assert.Equal(content.Length, new FileInfo(path).Length);
            Assert.Equal(100, reported);

            var updater = this.services.Get<IApplicationDataService>().ExtractResourceToTemp("Resources/Updater/Release/LanleVia.Click2CAD.Updater.exe");
            // GetAssemblyName reads the file's assembly name, which shows the extracted resource
            // is the updater assembly.
            Assert.Equal("LanleVia.Click2CAD.Updater", System.Reflection.AssemblyName.GetAssemblyName(updater).Name);
        }

        [Fact]
        public void SettingsFileHoldsTheSettingsAtTheirDefaults()
        {
            // Opens the main program's config file from the test output folder.
            var config = ConfigurationManager.OpenExeConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanleVia_Click2CAD.exe"));
            var section = (ClientSettingsSection)config.GetSection("applicationSettings/LanleVia.Click2CAD.Properties.Settings");

            // Exactly five application settings, each equal in the file to the default declared
            // for the property of the same name.
            Assert.Equal(5, section.Settings.Count);
            Assert.All(section.Settings.Cast<SettingElement>(), s => Assert.Equal(Click2CadServices.Settings.Properties[s.Name].DefaultValue, s.Value.ValueXml.InnerText));
        }

        /// <summary>
        /// The compiler fills source with this file's path.
        /// </summary>
        private static string SourcePath(string relative, [CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source), relative);

        private static UpdaterState Check(UpdateDialogViewModel dialog)
        {
            dialog.CheckUpdateCommand.Execute(null);
            // SpinUntil gives up after 10 s, and Checking is then returned, which fails the
            // caller's assertion.
            SpinWait.SpinUntil(() => dialog.State != UpdaterState.Checking, TimeSpan.FromSeconds(10));
            return dialog.State;
        }

        /// <summary>
        /// A minimal changelog naming 2.1.0 as the latest version, with one changeset.
        /// </summary>
        private const string ChangelogText =
            "<changelog><metaset><meta name=\"product_name\">Click2CAD</meta><meta name=\"product_latestversion\">2.1.0</meta></metaset>" +
            "<data><changeset><metaset><meta name=\"product_version\">2.1.0</meta><meta name=\"download_url\">http://localhost/c2c.msi</meta></metaset>" +
            "<changes><change><description>Faster downloads</description></change></changes></changeset></data></changelog>";

        /// <summary>
        /// Unlike Progress&lt;T&gt;, which posts to a captured context, this calls report at once
        /// on the reporting thread.
        /// </summary>
        private sealed class SynchronousProgress : IProgress<UpdateDownloadProgressChangedEventArgs>
        {
            private readonly Action<UpdateDownloadProgressChangedEventArgs> report;

            public SynchronousProgress(Action<UpdateDownloadProgressChangedEventArgs> report) => this.report = report;

            public void Report(UpdateDownloadProgressChangedEventArgs value) => this.report(value);
        }
    }
}
