/*
 * Builds ArtifactWebClient instances that share one credential cache, authentication provider and
 * proxy settings. Each client gets its timeout and retry values from the application settings.
 */
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;

namespace LanleVia.Click2CAD.Model
{
    public class ArtifactWebClientFacory : IArtifactWebClientFacory
    {
        private readonly IAuthDetailsProvider authCredentialsProvider;
        private readonly ICredentialCache      credentials;
        private readonly IProxySettings        proxySettingsWrapper;

        public ArtifactWebClientFacory(IProxySettings proxySettingsWrapper, ICredentialCache credentials, IAuthDetailsProvider authCredentialsProvider)
        {
            this.credentials             = credentials;
            this.authCredentialsProvider = authCredentialsProvider;
            this.proxySettingsWrapper    = proxySettingsWrapper;
        }

        public IArtifactWebClient New()
        {
            // Each call returns a new client and reads the three settings at that moment, so later
            // changes apply to clients created afterwards.
            return new ArtifactWebClient(credentials, authCredentialsProvider, proxySettingsWrapper)
            {
                Timeout = Properties.Settings.Default.ArtifactDownload_Timeout,
                ArtifactDownloadRetryCount = Properties.Settings.Default.ArtifactDownload_RetryCount,
                ArtifactDownloadRetryWaitTime = Properties.Settings.Default.ArtifactDownload_RetryWaitTime
            };
        }
    }
}
