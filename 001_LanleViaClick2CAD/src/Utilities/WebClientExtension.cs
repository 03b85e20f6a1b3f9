/*
 * Adds cancellation-token overloads to the download methods of IWebClient. Each overload throws at
 * once when the token is already cancelled. Otherwise it wires the token to the client's
 * CancelAsync for as long as the download runs.
 */
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.Model;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class WebClientExtension
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        public static async Task<byte[]> DownloadDataTaskAsync(this IWebClient webClient, string address, CancellationToken cancellationToken)
        {
            // An already-cancelled token throws OperationCanceledException here, so the download
            // is never started.
            cancellationToken.ThrowIfCancellationRequested();
            // The registration is disposed when the await finishes, so a later cancellation of the
            // same token no longer calls CancelAsync on a client that may be reused; what the
            // caller sees on cancel depends on the wrapped task.
            using (cancellationToken.Register(webClient.CancelAsync))
            {
                return await webClient.DownloadDataTaskAsync(address);
            }
        }

        public static async Task DownloadFileTaskAsync(this IWebClient webClient, string address, string fileName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (cancellationToken.Register(webClient.CancelAsync))
            {
                await webClient.DownloadFileTaskAsync(address, fileName);
            }
        }

        public static async Task<string> DownloadStringTaskAsync(this IWebClient webClient, string address, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (cancellationToken.Register(webClient.CancelAsync))
            {
                return await webClient.DownloadStringTaskAsync(address);
            }
        }
    }
}
