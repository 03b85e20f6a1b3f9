/*
 * Wraps one connection test result for display. It classifies the stored exception as a
 * TestErrorCode, turns that code into localized error text, builds a display name from the tested
 * URI, and copies a plain-text summary to the clipboard. A result counts as failed exactly when it
 * carries an exception. Error, Details and the copied summary are recomputed from that exception
 * on every read.
 */
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Model.ConnectionTest;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Utilities;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace LanleVia.Click2CAD.ViewModel.OptionsDialog
{
    public class ConnectionTestResultViewModel : ViewModelBase
    {
        private readonly ILocalizationManager localizationManager;
        private readonly ConnectionTestResult testResult;
        public ConnectionTestResultViewModel(ConnectionTestResult testResult, ILocalizationManager localizationManager)
        {
            this.testResult = testResult;
            this.localizationManager = localizationManager;
            CopyCommand = new RelayCommand(CopyCommandExecute);
        }

        public ICommand CopyCommand { get; }

        /// <summary>
        /// Details is null when there is no exception, and HasDetails is then false.
        /// </summary>
        [UsedImplicitly]
        public string Details => testResult.Exception?.InnerMessage();

        [UsedImplicitly]
        public string Error => GetLocalizedErrorDescription();

        [UsedImplicitly]
        public bool HasDetails => !string.IsNullOrEmpty(Details);

        [UsedImplicitly]
        public bool IsFailed => testResult.Exception != null;

        [UsedImplicitly]
        public string Name => GetLocalizedTestName();

        [CanBeNull]
        public string GetLocalizedErrorDescription()
        {
            // A passed test has no error text, so Error is null only in this case.
            if (!IsFailed)
                return null;

            // Every proxy-related code except PortOutOfRange is shown as the "proxy unreachable"
            // text, a colon, a line break, then the specific reason. Whenever IsFailed is true,
            // the result is never null.
            switch (GetTestErrorCode())
            {
                case TestErrorCode.HostError:
                    return $"{localizationManager.Localize("OptionsDialog_ProxyUnreachable")}:\r\n{localizationManager.Localize("OptionsDialog_HostNotFound")}";

                case TestErrorCode.PortError:
                    return $"{localizationManager.Localize("OptionsDialog_ProxyUnreachable")}:\r\n{localizationManager.Localize("OptionsDialog_PortNotAccessible")}";

                case TestErrorCode.CredentialsError:
                    return $"{localizationManager.Localize("OptionsDialog_ProxyUnreachable")}:\r\n{localizationManager.Localize("OptionsDialog_ProxyAuthentificationFailed")}";

                case TestErrorCode.PortOutOfRange:
                    return localizationManager.Localize("OptionsDialog_PortOutOfRange") ?? string.Empty;

                case TestErrorCode.UnknownProxyError:
                    return $"{localizationManager.Localize("OptionsDialog_ProxyUnreachable")}:\r\n{localizationManager.Localize("OptionsDialog_UnknownProxyError")}";

                default:
                    return localizationManager.Localize("OptionsDialog_UnknownConnectionError") ?? string.Empty;
            }
        }

        public string GetLocalizedTestName()
        {
            var protocol = testResult.Uri.Scheme;
            return testResult.TestType == ConnectionTestType.FileDownloadTest
                ? $"{protocol.PadRight(10)} {Path.GetExtension(testResult.Uri.LocalPath)} {TestNameStatusCodeSuffix()}"
                : $"{protocol} {localizationManager.Localize("ConnectionTestDialog_ConnectionTest")} {TestNameStatusCodeSuffix()}";
        }

        public TestErrorCode GetTestErrorCode()
        {
            // The exception is matched by its runtime type, and the first matching case wins.
            switch (testResult.Exception)
            {
                case WebException webException:
                    // A WebException is a credentials error only when its response is an HTTP 407.
                    // Any other WebException, including one with no response at all, is an unknown
                    // proxy error.
                    return (webException.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.ProxyAuthenticationRequired
                        ? TestErrorCode.CredentialsError
                        : TestErrorCode.UnknownProxyError;

                case SocketException socketException:
                    switch (socketException.SocketErrorCode)
                    {
                        // Only two socket errors get their own code. An unknown host maps to
                        // HostError and a refused connection to PortError; every other socket
                        // error is an unknown proxy error.
                        case SocketError.HostNotFound:
                            return TestErrorCode.HostError;
                        case SocketError.ConnectionRefused:
                            return TestErrorCode.PortError;
                        default:
                            return TestErrorCode.UnknownProxyError;
                    }

                // This exception carries its error code itself, so that code is passed through
                // unchanged.
                case ProxyConfigurationException proxyConfigurationException:
                    return proxyConfigurationException.ErrorCode;

                default:
                    return TestErrorCode.UnknownProxyError;
            }
        }

        private void CopyCommandExecute()
        {
            var builder = new StringBuilder();
            // The label comes from nameof, so it reads "Uri". The summary has a line for the URI,
            // the failed flag and the error, plus a details line only when details exist.
            builder.AppendLine($"{nameof(testResult.Uri)}: {testResult.Uri}");
            builder.AppendLine($"{nameof(IsFailed)}: {IsFailed}");
            builder.AppendLine($"Error: {Error}");
            if (HasDetails)
            {
                builder.AppendLine($"Details: {Details}");
            }
            Clipboard.SetText(builder.ToString());
        }

        private string TestNameStatusCodeSuffix()
        {
            // A status code exists only for a WebException whose response is an HttpWebResponse.
            // It is shown as a number in brackets, so a 407 response gives "(407)". Otherwise the
            // suffix is empty, which leaves a trailing space in the test name.
            var statusCode = (testResult.Exception as WebException)?.Response is HttpWebResponse response
                                 ? (HttpStatusCode?) response.StatusCode
                                 : null;
            return statusCode.HasValue ? string.Format("({0})", (int) statusCode) : string.Empty;
        }
    }
}
