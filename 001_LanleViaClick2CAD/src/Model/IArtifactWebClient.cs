/*
 * A web client that adds request headers and a cancellable download of an artifact from a URL to a
 * file name.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model
{
    public interface IArtifactWebClient : IWebClient
    {
        WebHeaderCollection Headers { get; }

        Task DownloadArtifactAsync(string sourceUrl, string artifactFileName, CancellationToken cancellationToken);
    }
}
