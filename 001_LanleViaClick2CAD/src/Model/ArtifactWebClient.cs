/*
 * Downloads one artifact to a local file through the proxy-aware web client. It retries only while
 * the server answers 404 Not Found and waits a fixed time between attempts. Any other failure
 * becomes an ArtifactDownloadFailedException, and cancellation surfaces as a cancellation
 * exception. Every request the client creates gets the Timeout value through the GetWebRequest
 * override.
 */
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model
{
    public class ArtifactWebClient : ProxyWebClient, IArtifactWebClient
    {
        /// <summary>
        /// This is the total number of attempts, including the first. With the defaults of 100
        /// attempts and 3000 ms, a file that stays missing causes 99 waits, about 297 seconds,
        /// before the final attempt throws.
        /// </summary>
        public int ArtifactDownloadRetryCount { get; set; } = 100;

        public int ArtifactDownloadRetryWaitTime { get; set; } = 3000;

        /// <summary>
        /// Download timeout in milliseconds.
        /// </summary>
        public int Timeout { get; set; } = 1000;

        public ArtifactWebClient(ICredentialCache credentialCache, IAuthDetailsProvider authCredentialsProvider, IProxySettings proxySettingsWrapper)
            : base(credentialCache, authCredentialsProvider, proxySettingsWrapper)
        {
        }

        public async Task DownloadArtifactAsync(string sourceUrl, string artifactFileName, CancellationToken cancellationToken)
        {
            // A token that is already cancelled ends the call quietly, with no download and no
            // exception.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // With a retry count of zero or less the loop never runs, and the method returns
            // without downloading.
            for (var retryCount = 1; retryCount <= ArtifactDownloadRetryCount; retryCount++)
            {
                try
                {
                    await this.DownloadFileTaskAsync(sourceUrl, artifactFileName, cancellationToken);

                    return;
                }
                catch (Exception e)
                {
                    // Web errors can arrive wrapped in another exception, so the inner exception
                    // is checked as well.
                    var webException = e as WebException ?? e.InnerException as WebException;
                    var httpResponse = webException?.Response as HttpWebResponse;

                    // A 404 counts as "not yet available" and is retried; only the last 404 is
                    // reported as ArtifactNotFound.
                    if (webException != null && webException.Status == WebExceptionStatus.ProtocolError && httpResponse?.StatusCode == HttpStatusCode.NotFound)
                    {
                        if (retryCount >= ArtifactDownloadRetryCount)
                        {
                            throw new ArtifactDownloadFailedException(sourceUrl, ErrorType.ArtifactNotFound, e);
                        }

                        // Passing the token lets a cancellation during the wait end the loop at
                        // once with TaskCanceledException.
                        await Task.Delay(ArtifactDownloadRetryWaitTime, cancellationToken);
                    }
                    else if (webException?.Status == WebExceptionStatus.RequestCanceled)
                    {
                        // Throws if the token was cancelled; otherwise the loop moves on to the
                        // next attempt without waiting.
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    else
                    {
                        throw new ArtifactDownloadFailedException(sourceUrl, ErrorType.Other, e);
                    }
                }
            }
        }

        protected override WebRequest? GetWebRequest(Uri uri)
        {
            var webRequest = base.GetWebRequest(uri);

            if (webRequest != null)
            {
                // Applied to every request the base class builds for this client.
                webRequest.Timeout = Timeout;
            }

            return webRequest;
        }
    }
}
