/*
 * Declares proxy options as read-write properties: an HTTP set and a parallel HTTPS set, each with
 * an address, a nullable port, a user name and a SecureString password; change notification and
 * saving come from ISettings.
 */
using System.Security;

namespace LanleVia.Click2CAD.Settings
{
    public interface IProxySettings : ISettings
    {
        bool UseSystemProxy { get; set; }

        bool IsUsingProxyServer { get; set; }

        string ProxyAddress { get; set; }

        int? ProxyPort { get; set; }

        string ProxyUserName { get; set; }

        SecureString ProxyPassword { get; set; }

        bool UseHttpForHttps { get; set; }

        bool IsUsingHttpsProxyServer { get; set; }

        string HttpsProxyAddress { get; set; }

        int? HttpsProxyPort { get; set; }

        string HttpsProxyUserName { get; set; }

        SecureString HttpsProxyPassword { get; set; }
    }
}
