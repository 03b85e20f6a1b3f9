using System;
using System.Net;
using System.Threading.Tasks;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;

namespace LanleVia.Click2CAD.Model
{
    /// <summary>
    /// A web client that goes through the proxy of the settings and logs in with the cached
    /// credentials. A server's 401 or a proxy's 407 asks for a login, which goes into the cache
    /// (and is saved when it is to be remembered), and the request is made again.
    /// </summary>
    public class ProxyWebClient : WebClient, IWebClient
    {
        private const string ProxyAuthenticateHeader = "Proxy-Authenticate";

        private readonly ICredentialCache credentialCache;
        private readonly IAuthDetailsProvider authDetailsProvider;
        private readonly IProxySettings proxySettings;

        public ProxyWebClient(ICredentialCache credentialCache, IAuthDetailsProvider authDetailsProvider, IProxySettings proxySettings)
        {
            this.credentialCache = credentialCache;
            this.authDetailsProvider = authDetailsProvider;
            this.proxySettings = proxySettings;
        }

        Task<byte[]> IWebClient.DownloadDataTaskAsync(string address)
        {
            return this.WithLoginAsync(() => this.DownloadDataTaskAsync(address));
        }

        Task IWebClient.DownloadFileTaskAsync(string address, string fileName)
        {
            return this.WithLoginAsync(async () =>
            {
                await this.DownloadFileTaskAsync(address, fileName);
                return true;
            });
        }

        Task<string> IWebClient.DownloadStringTaskAsync(string address)
        {
            return this.WithLoginAsync(() => this.DownloadStringTaskAsync(address));
        }

        Task<string> IWebClient.UploadStringTaskAsync(string address, string data)
        {
            return this.WithLoginAsync(() => this.UploadStringTaskAsync(address, data));
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Proxy = this.GetProxy(address);
                request.Credentials = this.credentialCache;
            }

            return request;
        }

        /// <summary>
        /// The proxy for the address's scheme; null means no proxy. The proxy takes the login cached
        /// for its address (the one given after a 407), else the one in the settings.
        /// </summary>
        private IWebProxy GetProxy(Uri address)
        {
            var proxy = address.Scheme == Uri.UriSchemeHttps ? this.proxySettings.GetHttpsProxy() : this.proxySettings.GetHttpProxy();
            if (proxy != null)
            {
                proxy.Credentials = new ProxyCredentials(this.credentialCache, proxy.GetProxy(address), proxy.Credentials as NetworkCredential);
            }

            return proxy;
        }

        private async Task<T> WithLoginAsync<T>(Func<Task<T>> request)
        {
            while (true)
            {
                try
                {
                    return await request();
                }
                catch (WebException e) when (this.AskLogin(e))
                {
                }
            }
        }

        /// <summary>
        /// Asks for the login that a 401 or 407 answer wants and caches it; false when the error
        /// is another or no login is given.
        /// </summary>
        private bool AskLogin(WebException e)
        {
            if (!(e.Response is HttpWebResponse response))
            {
                return false;
            }

            Uri uri;
            string authType;
            ServerType serverType;
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                uri = response.ResponseUri;
                authType = response.GetAuthType();
                serverType = ServerType.Server;
            }
            else if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
            {
                uri = this.GetProxy(response.ResponseUri).GetProxy(response.ResponseUri);
                authType = response.Headers[ProxyAuthenticateHeader].Split(' ')[0];
                serverType = ServerType.Proxy;
            }
            else
            {
                return false;
            }

            var authDetails = this.authDetailsProvider.GetAuthenticationDetails(uri, serverType);
            if (authDetails == null)
            {
                return false;
            }

            this.credentialCache.AddOrUpdate(uri, authType, new NetworkCredential(authDetails.UserName, authDetails.Password), authDetails.RembemberMe);
            if (authDetails.RembemberMe)
            {
                this.credentialCache.Save();
            }

            return true;
        }

        /// <summary>
        /// Looks the proxy's login up by the proxy's address, whatever address the request asks
        /// with; a settings login without a user name counts as none.
        /// </summary>
        private sealed class ProxyCredentials : ICredentials
        {
            private readonly ICredentials credentialCache;
            private readonly Uri proxyAddress;
            private readonly NetworkCredential? settingsCredential;

            public ProxyCredentials(ICredentials credentialCache, Uri proxyAddress, NetworkCredential? settingsCredential)
            {
                this.credentialCache = credentialCache;
                this.proxyAddress = proxyAddress;
                this.settingsCredential = string.IsNullOrEmpty(settingsCredential?.UserName) ? null : settingsCredential;
            }

            public NetworkCredential? GetCredential(Uri uri, string authType)
            {
                return this.credentialCache.GetCredential(this.proxyAddress, authType) ?? this.settingsCredential;
            }
        }
    }
}
