/*
 * View model for one row of the connection test dialog. StartAsync runs the injected test with the
 * current proxy settings and stores the result. It then raises change notifications for every
 * derived property. Before that, testResult is null, so IsBusy is true, IsFailed is false and
 * Details and Error are null. Once the test fails, GetTestErrorCode maps its exception to a
 * TestErrorCode, and GetLocalizedErrorDescription turns that code into the text shown to the user.
 * The copy command builds a plain-text report from the same properties.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Model.ConnectionTest;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;

namespace LanleVia.Click2CAD.ViewModel.OptionsDialog
{
	public class ConnectionTestViewModel : ViewModelBase
	{
		private readonly IConnectionTest connectionTest;
		private readonly ILocalizationManager localizationManager;
		private readonly IProxySettings proxySettingsWrapper;

		/// <summary>
		/// Stays null until StartAsync completes; the bound properties below all test it for null,
		/// while GetTestErrorCode and CopyCommandExecute assume it is set.
		/// </summary>
		private ConnectionTestResult testResult;

		public ConnectionTestViewModel(IConnectionTest connectionTest, ILocalizationManager localizationManager, IProxySettings proxySettingsWrapper)
		{
			this.connectionTest = connectionTest;
			this.localizationManager = localizationManager;
			this.proxySettingsWrapper = proxySettingsWrapper;

			CopyCommand = new RelayCommand(CopyCommandExecute);
			// Computed once here from the test URI scheme, compared without regard to case, so
			// "HTTPS" also counts.
			IsHttps = this.connectionTest.Uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase);
		}

		public async Task StartAsync(CancellationToken cancellationToken)
		{
			// The bound properties are computed from testResult, so the notifications must come
			// after this assignment for the view to pick up the new values.
			testResult = await connectionTest.StartAsync(proxySettingsWrapper, cancellationToken);
			RaisePropertyChanged(nameof(IsBusy));
			RaisePropertyChanged(nameof(Details));
			RaisePropertyChanged(nameof(Error));
			RaisePropertyChanged(nameof(HasDetails));
			RaisePropertyChanged(nameof(IsFailed));
			RaisePropertyChanged(nameof(Name));
		}

		public ICommand CopyCommand { get; }

		[UsedImplicitly]
		public bool IsFailed => testResult?.Exception != null;

		[UsedImplicitly]
		public string Details => testResult?.Exception?.InnerMessage();

		[UsedImplicitly]
		public string Error => GetLocalizedErrorDescription();

		[UsedImplicitly]
		public bool HasDetails => !string.IsNullOrEmpty(Details);

		[UsedImplicitly]
		public bool IsBusy => testResult == null;

		[UsedImplicitly]
		public string Name => GetLocalizedTestName();

		public bool IsHttps { get; }

		[CanBeNull]
		public string GetLocalizedErrorDescription()
		{
			// Returns null for a running or successful test, so only failed tests produce an error
			// text.
			if (!IsFailed || testResult == null)
			{
				return null;
			}

			TestErrorCode errorCode = GetTestErrorCode();
			switch (errorCode)
			{
				case TestErrorCode.HostError:
					// Most proxy errors combine a shared "unreachable" heading with a specific
					// reason on a second line separated by CRLF.
					return $"{localizationManager.Localize("OptionsDialog_ProxyUnreachable")}:\r\n{localizationManager.Localize("OptionsDialog_HostNotFound")}";

				case TestErrorCode.PortError:
					return $"{localizationManager.Localize("OptionsDialog_ProxyUnreachable")}:\r\n{localizationManager.Localize("OptionsDialog_PortNotAccessible")}";

				case TestErrorCode.CredentialsError:
					return $"{localizationManager.Localize("OptionsDialog_ProxyUnreachable")}:\r\n{localizationManager.Localize("OptionsDialog_ProxyAuthentificationFailed")}";

				case TestErrorCode.PortOutOfRange:
					// A null localization result is replaced by an empty string here and in the
					// default branch.
					return localizationManager.Localize("OptionsDialog_PortOutOfRange") ?? "";

				case TestErrorCode.UnknownProxyError:
					return $"{localizationManager.Localize("OptionsDialog_ProxyUnreachable")}:\r\n{localizationManager.Localize("OptionsDialog_UnknownProxyError")}";

				default:
					return localizationManager.Localize("OptionsDialog_UnknownConnectionError") ?? "";
			}
		}

		public string GetLocalizedTestName()
		{
			string scheme = connectionTest.Uri.Scheme;
			// A file download test shows the scheme padded to 10 characters and the file
			// extension, for example "https" plus five spaces, a space, then ".zip" for a local
			// path ending in .zip.
			return connectionTest.TestType == ConnectionTestType.FileDownloadTest
				? $"{scheme.PadRight(10)} {Path.GetExtension(connectionTest.Uri.LocalPath)}"
				: $"{scheme} {localizationManager.Localize("ConnectionTestDialog_ConnectionTest")}";
		}

		public TestErrorCode GetTestErrorCode()
		{
			// A WebException maps to CredentialsError only when the response is an HTTP 407; any
			// other WebException, with or without a response, becomes UnknownProxyError.
			if (testResult.Exception is WebException webException)
			{
				return webException.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired
					? TestErrorCode.CredentialsError
					: TestErrorCode.UnknownProxyError;
			}

			if (testResult.Exception is SocketException socketException)
			{
				switch (socketException.SocketErrorCode)
				{
					case SocketError.HostNotFound:
						return TestErrorCode.HostError;

					case SocketError.ConnectionRefused:
						return TestErrorCode.PortError;

					default:
						return TestErrorCode.UnknownProxyError;
				}
			}

			// Configuration errors thrown while building the proxy already carry their code, such
			// as HostError or PortOutOfRange, and it is passed through unchanged.
			if (testResult.Exception is ProxyConfigurationException proxyException)
			{
				return proxyException.ErrorCode;
			}

			// Any other exception type, including a null exception, falls back to
			// UnknownProxyError.
			return TestErrorCode.UnknownProxyError;
		}

		private void CopyCommandExecute()
		{
			StringBuilder sb = new StringBuilder();
			// Each line is "name: value"; the Details line is only added when the innermost
			// exception message is non-empty.
			sb.AppendLine($"{nameof(testResult.Uri)}: {testResult.Uri}");
			sb.AppendLine($"{nameof(IsFailed)}: {IsFailed}");
			sb.AppendLine($"{nameof(Error)}: {Error}");
			if (HasDetails)
			{
				sb.AppendLine($"{nameof(Details)}: {Details}");
			}

			Clipboard.SetText(sb.ToString());
		}
	}
}
