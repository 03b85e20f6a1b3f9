/*
 * Builds the list of connection tests by downloading two lists of file URIs, one over plain HTTP
 * and one over HTTPS. Each list is split into lines. Every URI is rewritten to the scheme of the
 * list it came from and becomes a FileDownloadTest. If a list cannot be downloaded, a single
 * ErrorResultTest for that list takes the place of its tests, so the other list's tests are still
 * returned. Cancellation passes out of GetTestsFromFileListAsync to GetTestsAsync. There it is
 * turned into two error tests, one for each list URI, rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using SystemWrapper.IO;

namespace LanleVia.Click2CAD.Model.ConnectionTest
{
    public class ConnectionTestService : IConnectionTestService
    {
        internal const string FileListSecureUri = "https://update.example/Content/ConnectionTest/LanleVia_FileExtensions_Test.txt";
        internal const string FileListUri = "http://update.example/Content/ConnectionTest/LanleVia_FileExtensions_Test.txt";
        private const string HttpScheme = "http://";
        private const string HttpsScheme = "https://";

        private readonly IFileWrap fileWrap;
        private readonly IProxyWebClientFacory webClientFacory;

        public ConnectionTestService(IProxyWebClientFacory webClientFacory, IFileWrap fileWrap)
        {
            this.webClientFacory = webClientFacory;
            this.fileWrap = fileWrap;
        }

        public async Task<IEnumerable<IConnectionTest>> GetTestsAsync(IProxySettings proxySettingsWrapper, CancellationToken cancellationToken)
        {
            try
            {
                // The plain list is fetched before the secure one, and the two are not fetched at
                // the same time.
                IEnumerable<IConnectionTest> httpTests =
                    await GetTestsFromFileListAsync(FileListUri, ToHttp, proxySettingsWrapper, cancellationToken);
                IEnumerable<IConnectionTest> httpsTests =
                    await GetTestsFromFileListAsync(FileListSecureUri, ToHttps, proxySettingsWrapper, cancellationToken);
                return httpTests.Concat(httpsTests);
            }
            catch (Exception e) when (e.IsCanceledException())
            {
                // A cancellation in either download discards any tests already built and returns
                // one error test for each list.
                return new[]
                {
                    ErrorResultTest.ErrorTest(FileListUri, ConnectionTestType.ConnectionTest, e),
                    ErrorResultTest.ErrorTest(FileListSecureUri, ConnectionTestType.ConnectionTest, e)
                };
            }
        }

        /// <summary>
        /// Only a URI that starts with the secure scheme is rewritten, so these tests run over
        /// plain HTTP; any other URI passes unchanged.
        /// </summary>
        private static string ToHttp(string uri) =>
            uri.StartsWith(HttpsScheme, StringComparison.OrdinalIgnoreCase) ? uri.Replace(HttpsScheme, HttpScheme) : uri;

        private static string ToHttps(string uri) =>
            uri.StartsWith(HttpScheme, StringComparison.OrdinalIgnoreCase) ? uri.Replace(HttpScheme, HttpsScheme) : uri;

        private async Task<IEnumerable<IConnectionTest>> GetTestsFromFileListAsync(string fileListUri, Func<string, string> uriConvertFunc,
            IProxySettings proxySettingsWrapper, CancellationToken cancellationToken)
        {
            // Each list is downloaded with its own web client built from the given proxy settings
            // and disposed after the download.
            using (IWebClient webClient = webClientFacory.New(proxySettingsWrapper))
            {
                try
                {
                    string uriListString = await webClient.DownloadStringTaskAsync(fileListUri, cancellationToken).ConfigureAwait(false);
                    // Blank lines are dropped, and the split uses the platform newline sequence.
                    string[] uriList = uriListString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    // A cancellation requested during or after the download is raised here instead
                    // of tests being returned.
                    cancellationToken.ThrowIfCancellationRequested();
                    // Select is lazy, so each time the result is enumerated it creates new test
                    // objects.
                    return uriList.Select(uri => new FileDownloadTest(uriConvertFunc.Invoke(uri), webClientFacory, fileWrap));
                }
                catch (Exception e)
                {
                    if (e.IsCanceledException())
                    {
                        // Cancellation is rethrown, so GetTestsAsync can turn it into errors for
                        // both lists.
                        throw;
                    }

                    // Any other failure becomes one error test for the list's URI, recorded as a
                    // connection test.
                    return new[] { ErrorResultTest.ErrorTest(fileListUri, ConnectionTestType.ConnectionTest, e) };
                }
            }
        }
    }
}
