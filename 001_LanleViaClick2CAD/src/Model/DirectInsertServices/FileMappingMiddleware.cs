/*
 * A pipeline step that points each artifact of the action at its local cache file. It replaces
 * SourceUrl with the path from GetArtifactFileName, which also creates the cache folder. Later
 * steps that read SourceUrl then see a local path instead of the download URL.
 */
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Utilities;
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class FileMappingMiddleware : IRequestMiddleware
    {
        private readonly IApplicationDataService applicationDataService;

        public FileMappingMiddleware(IApplicationDataService applicationDataService)
        {
            this.applicationDataService = applicationDataService;
        }

        public Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            for (int index = 0; index < context.Action.Artifacts.Length; index++)
            {
                // Can be null, in which case the artifact's SourceUrl becomes null.
                string? artifactPath = applicationDataService.GetArtifactFileName(context.Action, index);

                // The rewrite happens in place, so later artifacts see earlier ones already
                // mapped. A mapped driver path keeps the driver's file name, so a helper later in
                // the list still resolves to the same driver folder.
                context.Action.Artifacts[index].SourceUrl = artifactPath;
            }

            return Task.CompletedTask;
        }
    }

    public static class FileMappingMiddlewareExtensions
    {
        public static IPipelineBuilder UseFileMapping(this IPipelineBuilder builder)
        {
            return builder.UseMiddleware<FileMappingMiddleware>();
        }
    }
}
