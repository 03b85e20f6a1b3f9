/*
 * Builds unsaved proxy settings aimed at a local test server that accepts any host, runs the
 * connection test dialog against them and waits for it to finish. It then checks which downloads
 * land in Passed, Failed and Running, and what localised error each failure carries. The server is
 * disposed along with the test class, and one test disposes it early so that its port has nothing
 * listening.
 */
using System;
using System.Linq;
using System.Threading;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.ConnectionTest;
using LanleVia.Click2CAD.ViewModel.OptionsDialog;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Job 7: the proxy test fetches the file lists through the unsaved proxy settings and sorts
    /// the downloads into Passed and Failed.
    /// </summary>
    public class ConnectionTestTests : IDisposable
    {
        /// <summary>
        /// The prefix the tests expect before each connection error; the out-of-range port message
        /// is compared without it.
        /// </summary>
        private const string Unreachable = "The proxy server cannot be reached:\r\n";
        private readonly Click2CadServices services = new Click2CadServices();
        private readonly TestServer proxy = new TestServer(anyHost: true);

        public void Dispose() => this.proxy.Dispose();

        /// <summary>
        /// Starts the test, then blocks this thread and polls TestsCompleted for up to 60 seconds;
        /// on timeout the assert fails instead of returning an unfinished dialog. UseHttpForHttps
        /// sends the https test through the same proxy.
        /// </summary>
        private ConnectionTestDialogViewModel RunThroughProxy(int port, string address = "127.0.0.1")
        {
            var settings = new ProxySettingsWrapper
            {
                UseSystemProxy = false,
                IsUsingProxyServer = true,
                ProxyAddress = address,
                ProxyPort = port,
                UseHttpForHttps = true
            };
            var dialog = new ConnectionTestDialogViewModel(this.services.Get<IConnectionTestService>(), LocalizationManager.Current, settings);
            dialog.StartAsync();
            Assert.True(SpinWait.SpinUntil(() => dialog.TestsCompleted, TimeSpan.FromSeconds(60)));
            return dialog;
        }

        [Fact]
        public void ListedFilesAreSortedIntoPassedAndFailed()
        {
            // The list file names two files, but only test.dwg is served, so the .zip download
            // fails.
            this.proxy.Serve("Content/ConnectionTest/LanleVia_FileExtensions_Test.txt",
                "http://update.example/Content/ConnectionTest/test.dwg" + Environment.NewLine + "http://update.example/Content/ConnectionTest/missing.zip");
            this.proxy.Serve("Content/ConnectionTest/test.dwg", "drawing");

            var dialog = this.RunThroughProxy(this.proxy.Port);

            // Names pad the scheme to a fixed width before the extension, as in "http       .dwg".
            Assert.Equal("http       .dwg", Assert.Single(dialog.Passed).Name);
            Assert.Contains(dialog.Failed, t => t.Name == "http       .zip");
            Assert.Contains(dialog.Failed, t => t.IsHttps && t.Name == "https connection test");
            Assert.True(dialog.HttpTestsFailed);
            Assert.Empty(dialog.Running);
        }

        [Fact]
        public void ProxyFailuresShowTheirLocalisedTexts()
        {
            // A 407 with a Proxy-Authenticate header makes the list request look like a proxy
            // asking for a login, so the first http failure must carry the authentication text.
            this.proxy.Routes["Content/ConnectionTest/LanleVia_FileExtensions_Test.txt"] = context =>
            {
                context.Response.StatusCode = 407;
                context.Response.Headers["Proxy-Authenticate"] = "Basic realm=\"proxy\"";
            };
            Assert.Equal(Unreachable + "The proxy authentication failed.", this.RunThroughProxy(this.proxy.Port).Failed.First(t => !t.IsHttps).Error);

            // An empty address and the port 70000, which is above 65535, fail every test.
            Assert.All(this.RunThroughProxy(this.proxy.Port, address: "").Failed, t => Assert.Equal(Unreachable + "The host was not found.", t.Error));
            Assert.All(this.RunThroughProxy(70000).Failed, t => Assert.Equal("The port must be a number from 0 to 65535.", t.Error));

            var port = this.proxy.Port;
            // The port is read before the server is disposed, so each test then fails with the
            // port error and none pass.
            this.proxy.Dispose();
            var dialog = this.RunThroughProxy(port);
            Assert.Empty(dialog.Passed);
            Assert.All(dialog.Failed, t => Assert.Equal(Unreachable + "The port is not accessible.", t.Error));
        }
    }
}
