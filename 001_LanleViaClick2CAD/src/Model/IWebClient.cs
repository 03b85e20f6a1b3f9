/*
 * Task-based download and upload calls with a progress event, cancellation and disposal.
 * ProxyWebClient implements each of these calls by running it again after a 401 or 407 answer has
 * been met with a login.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model
{
    /// <summary>
    /// The members of a web client that the program uses.
    /// </summary>
    public interface IWebClient : IDisposable
    {
        event DownloadProgressChangedEventHandler DownloadProgressChanged;

        WebHeaderCollection ResponseHeaders { get; }

        void CancelAsync();

        Task<byte[]> DownloadDataTaskAsync(string address);

        Task DownloadFileTaskAsync(string address, string fileName);

        Task<string> DownloadStringTaskAsync(string address);

        Task<string> UploadStringTaskAsync(string address, string data);
    }
}
