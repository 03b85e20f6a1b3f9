/*
 * A pipeline step that checks executable artifacts for a valid signing certificate before an
 * insert action goes on. For each executable, driver, and helper file ending in .exe or .dll, it
 * loads the certificate from the file named by SourceUrl. It stops with a localized exception if
 * no certificate is found. It also stops if the chain fails to verify or the certificate's simple
 * name differs from the expected name. All of the work is synchronous, and the returned task is
 * already complete.
 */
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Utilities;
using LanleVia.SharedTypes;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class ArtifactVerificationMiddleware : IRequestMiddleware
    {
        /// <summary>
        /// Compared case-insensitively with the certificate's simple subject name.
        /// </summary>
        private const string CertCanonicalName = "Example Software Vendor Ltd";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ILocalizationManager _localizationManager;

        private readonly X509Certificate2 _cert;

        public ArtifactVerificationMiddleware(X509Certificate2 cert, ILocalizationManager localizationManager)
        {
            _cert = cert;
            _localizationManager = localizationManager;
        }

        public Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            // Because && binds tighter than ||, executables and drivers are always checked, while
            // helper files are checked only when they end in .exe or .dll.
            foreach (var artifact in context.Action.Artifacts.Where(t => t.FileType == ArtifactType.ExecutableFile || t.FileType == ArtifactType.DriverFile || t.FileType == ArtifactType.DriverHelperFile && IsExecutableArtifact(t)))
            {
                var cert = X509Certificate2Helper.LoadFromExecutable(artifact.SourceUrl);
                logger.Trace("Verifying executable artifact \"" + artifact.SourceUrl + "\"");


                if (cert == null)
                {
                    throw new Exception(_localizationManager.Localize("DownloadErrorDialog_ArtifactNotSignedMessage", artifact.SourceUrl));
                }

                // Verify runs a chain check. A failed chain and a wrong subject name produce the
                // same "not genuine" message.
                if (!cert.Verify() || !string.Equals(cert.GetNameInfo(X509NameType.SimpleName, false), CertCanonicalName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception(_localizationManager.Localize("DownloadErrorDialog_ArtifactNotGeunineMessage", artifact.SourceUrl));
                }
            }

            logger.Trace("Artifacts verified.");

            var retVal = Task.CompletedTask;

            return retVal;
        }

        private static bool IsExecutableArtifact(Artifact artifact)
        {
            string extension = Path.GetExtension(artifact.SourceUrl);

            // Only these two extensions count, in any letter case; other helper files skip the
            // certificate check.
            return extension.Equals(".exe", StringComparison.OrdinalIgnoreCase) ||
                   extension.Equals(".dll", StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class ArtifactVerificationMiddlewareExtensions
    {
        /// <summary>
        /// Adds this step to the pipeline by type.
        /// </summary>
        public static IPipelineBuilder UseArtifactVerification(this IPipelineBuilder builder)
        {
            return builder.UseMiddleware<ArtifactVerificationMiddleware>();
        }
    }
}
