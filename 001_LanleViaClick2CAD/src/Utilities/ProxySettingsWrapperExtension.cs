/*
 * Builds the web proxies for HTTP and HTTPS traffic from the user's proxy settings. In each method
 * the system proxy wins over everything else. A disabled proxy yields null, meaning no proxy.
 * Otherwise host and port are validated by ThrowIfInvalid, which throws
 * ProxyConfigurationException carrying a TestErrorCode that the connection test view maps to
 * localized messages.
 */
using System.Net;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Settings;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class ProxySettingsWrapperExtension
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        public static IWebProxy GetHttpProxy(this IProxySettings proxySettingsWrapper)
        {
            // This check comes before every other flag, so manual host, port and credential
            // settings are ignored while the system proxy is selected.
            if (proxySettingsWrapper.UseSystemProxy)
            {
                return WebRequest.GetSystemWebProxy();
            }

            if (!proxySettingsWrapper.IsUsingProxyServer)
            {
                return null;
            }

            ThrowIfInvalid(proxySettingsWrapper.ProxyAddress, proxySettingsWrapper.ProxyPort);
            // Host and port are joined as host:port, for example host H with port 8080 gives
            // "H:8080".
            string proxyAddress = $"{proxySettingsWrapper.ProxyAddress}:{proxySettingsWrapper.ProxyPort}";

            NetworkCredential networkCredential = new NetworkCredential(proxySettingsWrapper.ProxyUserName, proxySettingsWrapper.ProxyPassword);
            // Passing true bypasses the proxy for local addresses; there is no extra bypass list,
            // and the configured user name and password are always attached as credentials.
            return new WebProxy(proxyAddress, true, null, networkCredential);
        }

        public static IWebProxy GetHttpsProxy(this IProxySettings proxySettingsWrapper)
        {
            if (proxySettingsWrapper.UseSystemProxy)
            {
                return WebRequest.GetSystemWebProxy();
            }

            // When HTTPS is set to reuse the HTTP proxy, the HTTP settings and flags decide the
            // result, and the HTTPS-specific fields are not read.
            if (proxySettingsWrapper.UseHttpForHttps)
            {
                return GetHttpProxy(proxySettingsWrapper);
            }

            if (!proxySettingsWrapper.IsUsingHttpsProxyServer)
            {
                return null;
            }

            ThrowIfInvalid(proxySettingsWrapper.HttpsProxyAddress, proxySettingsWrapper.HttpsProxyPort);
            string proxyAddress = $"{proxySettingsWrapper.HttpsProxyAddress}:{proxySettingsWrapper.HttpsProxyPort}";

            NetworkCredential networkCredential = new NetworkCredential(proxySettingsWrapper.HttpsProxyUserName, proxySettingsWrapper.HttpsProxyPassword);
            return new WebProxy(proxyAddress, true, null, networkCredential);
        }

        /// <summary>
        /// Checks run in a fixed order, host first, then a missing port, then the range, so only
        /// the first problem found is reported.
        /// </summary>
        private static void ThrowIfInvalid(string host, int? port)
        {
            // The host must be a well-formed relative or absolute URI string; an empty or null
            // host fails before that check.
            if (string.IsNullOrEmpty(host) || !System.Uri.IsWellFormedUriString(host, System.UriKind.RelativeOrAbsolute))
            {
                throw new ProxyConfigurationException(TestErrorCode.HostError);
            }

            if (port == null)
            {
                throw new ProxyConfigurationException(TestErrorCode.PortError);
            }

            // Ports 0 through 65535 pass; for example 70000 yields PortOutOfRange, while a null
            // port was already reported as PortError.
            if (port < 0 || port > 65535)
            {
                throw new ProxyConfigurationException(TestErrorCode.PortOutOfRange);
            }
        }
    }
}
