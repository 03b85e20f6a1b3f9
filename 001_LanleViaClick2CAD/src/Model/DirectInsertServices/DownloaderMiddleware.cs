/*
 * Downloads each artifact of the action to the local file name the application data service gives
 * for it. Files that already exist are skipped, and both per-file and overall progress are
 * reported. A timestamp query parameter and a no-cache header make each download bypass caches. On
 * failure the partly written file is deleted and the exception rethrown, so a later request won't
 * take it for a completed download.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.SharedTypes;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.Utilities.Wrappers;
using SystemWrapper.IO;
using IFileWrap = SystemWrapper.IO.IFileWrap;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class DownloaderMiddleware : IRequestMiddleware
    {
        #region Fields
        
        private readonly IApplicationDataService applicationDataService;
        private readonly IArtifactWebClientFacory webClientFactory;
        private readonly IFileWrap fileWrap;
        
        #endregion

        #region Constructors

        public DownloaderMiddleware(IArtifactWebClientFacory webClientFactory, IApplicationDataService applicationDataService, IFileWrap fileWrap)
        {
            this.webClientFactory = webClientFactory;
            this.applicationDataService = applicationDataService;
            this.fileWrap = fileWrap;
        }

        #endregion

        #region Methods
        
        public async Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            progress.Report(PipelineStateChangedEventArgs.Preparing());
            
            using (var client = webClientFactory.New())
            {
                client.Headers.Add("Cache-Control", "no-cache,no-store");
                
                for (var i = 0; i < context.Action.Artifacts.Length; ++i)
                {
                    var artifact = context.Action.Artifacts[i];
                    // Only the part before any '?' is kept, so a query string never becomes part
                    // of the local path.
                    var artifactFileName = applicationDataService.GetArtifactFileName(context.Action, i).Split('?')[0];
                    // An existing file is treated as already downloaded and is not fetched again.
                    // An empty name is skipped.
                    if (string.IsNullOrEmpty(artifactFileName) || fileWrap.Exists(artifactFileName))
                    {
                        continue;
                    }

                    var querySeparator = artifact.SourceUrl.Contains("?") ? '&' : '?';
                    var fileDownloadInfo = new FileDownloadInfo(
                        artifactFileName,
                        i + 1,
                        context.Action.Artifacts.Length,
                        $"{artifact.SourceUrl}{querySeparator}t={DateTime.Now:yyyyMMddHHmmssffff}"
                    );

                    DownloadProgressChangedEventHandler handler = (sender, args) =>
                    {
                        // Each finished artifact counts as 100 points, averaged over all
                        // artifacts. For example, with 4 artifacts, i = 1 and the current file at
                        // 50%, the result is (100 + 50) / 4 = 37 after integer division.
                        int progressPercentage =
                            (100 * i + args.ProgressPercentage) / context.Action.Artifacts.Length;
                    
                        progress.Report(
                            PipelineStateChangedEventArgs.Downloading(fileDownloadInfo, progressPercentage));
                    };
                    
                    // The handler is attached per artifact and removed in finally, so the shared
                    // client never reports with an earlier artifact's index or file info.
                    client.DownloadProgressChanged += handler;
                    try
                    {
                        await client.DownloadArtifactAsync(fileDownloadInfo.ArtifactUrl, artifactFileName,
                            cancellationToken);
                    }
                    catch (Exception e)
                    {
                        fileWrap.SafeDelete(artifactFileName);
                        await Task.FromException(e);
                    }
                    finally
                    {
                        client.DownloadProgressChanged -= handler;
                    }
                }
            }
        }
        
        #endregion
    }
}
