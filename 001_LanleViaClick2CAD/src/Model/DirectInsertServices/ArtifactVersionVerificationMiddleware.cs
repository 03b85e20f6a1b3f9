/*
 * A pipeline step that rejects an insert action as soon as any artifact's Version string fails to
 * parse as a System.Version. These version strings later become cache folder names.
 */
using LanleVia.Click2CAD.DataTypes;
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class ArtifactVersionVerificationMiddleware : IRequestMiddleware
    {
        private const string ArtifactNotSignedMessage = "Version \"{0}\" of artifact \"{1}\" is not a valid version number.";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            foreach (var artifact in context.Action.Artifacts)
            {
                if (!Version.TryParse(artifact.Version, out _))
                {
                    // The first bad artifact stops the loop, so later artifacts are not reported.
                    throw new Exception(string.Format(ArtifactNotSignedMessage, artifact.Version, artifact.SourceUrl));
                }
            }

            logger.Trace("Artifact versions verified.");

            return Task.CompletedTask;
        }
    }

    public static class ArtifactVersionVerificationMiddlewareExtensions
    {
        public static IPipelineBuilder UseArtifactVersionVerification(this IPipelineBuilder builder)
        {
            return builder.UseMiddleware<ArtifactVersionVerificationMiddleware>();
        }
    }
}
