using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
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
        private const string Unreachable = "The proxy server cannot be reached:\r\n";
        private readonly Click2CadServices services = new Click2CadServices();
        private readonly TestServer proxy = new TestServer(anyHost: true);

        public void Dispose() => this.proxy.Dispose();

        private ConnectionTestDialogViewModel RunThroughProxy(int port)
        {
            var settings = new ProxySettingsWrapper
            {
                UseSystemProxy = false,
                IsUsingProxyServer = true,
                ProxyAddress = "127.0.0.1",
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
            this.proxy.Serve("Content/ConnectionTest/LanleVia_FileExtensions_Test.txt",
                "http://update.example/Content/ConnectionTest/test.dwg" + Environment.NewLine + "http://update.example/Content/ConnectionTest/missing.zip");
            this.proxy.Serve("Content/ConnectionTest/test.dwg", "drawing");

            var dialog = this.RunThroughProxy(this.proxy.Port);

            Assert.Equal("http       .dwg", Assert.Single(dialog.Passed).Name);
            Assert.Contains(dialog.Failed, t => t.Name == "http       .zip");
            Assert.Contains(dialog.Failed, t => t.IsHttps && t.Name == "https connection test");
            Assert.True(dialog.HttpTestsFailed);
            Assert.Empty(dialog.Running);
        }

        [Fact]
        public void UnreachableProxyFailsWithItsLocalisedText()
        {
            var port = this.proxy.Port;
            this.proxy.Dispose();

            var dialog = this.RunThroughProxy(port);

            Assert.Empty(dialog.Passed);
            Assert.All(dialog.Failed, t => Assert.Equal(Unreachable + "Unknown proxy error.", t.Error));
        }

        [Fact]
        public void ErrorsAreMappedToTheirCodesAndTexts()
        {
            this.proxy.Routes["auth"] = context => context.Response.StatusCode = 407;
            WebException proxyAuthentication;
            try
            {
                using (var client = new WebClient())
                    client.DownloadString(this.proxy.Url("auth"));
                throw new InvalidOperationException();
            }
            catch (WebException e)
            {
                proxyAuthentication = e;
            }

            Assert.Equal(Unreachable + "The proxy authentication failed.", Error(proxyAuthentication, out var code));
            Assert.Equal(TestErrorCode.CredentialsError, code);
            Assert.Equal(Unreachable + "The host was not found.", Error(new SocketException((int)SocketError.HostNotFound), out code));
            Assert.Equal(Unreachable + "The port is not accessible.", Error(new SocketException((int)SocketError.ConnectionRefused), out code));
            Assert.Equal("The port must be a number from 0 to 65535.", Error(new ProxyConfigurationException(TestErrorCode.PortOutOfRange), out code));
            Assert.Equal(TestErrorCode.PortOutOfRange, code);
        }

        private string Error(Exception exception, out TestErrorCode code)
        {
            var test = new ConnectionTestViewModel(new ErrorResultTest("http://update.example/file.txt", ConnectionTestType.FileDownloadTest, exception), LocalizationManager.Current, new ProxySettingsWrapper());
            test.StartAsync(CancellationToken.None).Wait();
            code = test.GetTestErrorCode();
            return test.Error;
        }
    }
}
