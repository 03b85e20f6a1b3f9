/*
 * Creates ProxyWebClient instances that share the injected credential cache and authentication
 * provider. The parameterless New uses the injected proxy settings, and the overload accepts a
 * different settings object.
 */
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Settings;

namespace LanleVia.Click2CAD.Model
{
    public class ProxyWebClientFacory : IProxyWebClientFacory
    {
        private readonly IAuthDetailsProvider authCredentialsProvider;
        private readonly ICredentialCache      credentials;
        private readonly IProxySettings        proxySettingsWrapper;

        public ProxyWebClientFacory(IProxySettings proxySettingsWrapper, ICredentialCache credentials, IAuthDetailsProvider authCredentialsProvider)
        {
            this.credentials             = credentials;
            this.authCredentialsProvider = authCredentialsProvider;

            this.proxySettingsWrapper    = proxySettingsWrapper;
        }

        public IWebClient New()
        {
            return New(proxySettingsWrapper);
        }

        public IWebClient New(IProxySettings settingsWrapper)
        {
            // Each call returns a new client; only the proxy settings can differ between calls.
            return new ProxyWebClient(credentials, authCredentialsProvider, settingsWrapper);
        }
    }
}
