/*
 * Connection test that downloads one file through a proxy-aware web client. The test succeeds when
 * the download completes. It downloads into a temporary file with a unique name and always deletes
 * that file afterwards. A failure is returned as an error result, while cancellation is thrown to
 * the caller.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using SystemWrapper.IO;

namespace LanleVia.Click2CAD.Model.ConnectionTest
{
    public class FileDownloadTest : IConnectionTest
    {
        private readonly IFileWrap fileWrap;
        private readonly string uriString;
        private readonly IProxyWebClientFacory webClientFacory;

        public FileDownloadTest(string uriString, IProxyWebClientFacory webClientFacory, IFileWrap fileWrap)
        {
            this.uriString = uriString;
            this.webClientFacory = webClientFacory;
            this.fileWrap = fileWrap;
        }

        public ConnectionTestType TestType => ConnectionTestType.FileDownloadTest;
        /// <summary>
        /// Null when no URI string was given; otherwise converted on every read.
        /// </summary>
        public Uri Uri => uriString?.ToUri();

        public async Task<ConnectionTestResult> StartAsync(IProxySettings proxySettingsWrapper, CancellationToken cancellationToken)
        {
            using (IWebClient client = webClientFacory.New(proxySettingsWrapper))
            {
                // A new GUID in the name keeps tests that run at the same time from writing to the
                // same temp file.
                string destinationFileName = Path.Combine(Path.GetTempPath(), $"Click2CAD_Test_{Guid.NewGuid()}");
                try
                {
                    await client.DownloadFileTaskAsync(uriString, destinationFileName, cancellationToken).ConfigureAwait(false);
                    return ConnectionTestResult.Success(uriString, ConnectionTestType.FileDownloadTest);
                }
                catch (Exception e)
                {
                    if (e.IsCanceledException())
                    {
                        // Rethrown so cancellation stops the caller instead of counting as a
                        // failed test.
                        throw;
                    }

                    return ConnectionTestResult.Error(uriString, ConnectionTestType.FileDownloadTest, e);
                }
                finally
                {
                    // Runs on success, failure and cancellation alike, so no temp file is left
                    // behind.
                    fileWrap.SafeDelete(destinationFileName);
                }
            }
        }
    }
}
