/*
 * Extracts zip artifacts next to their downloaded file and points each artifact's SourceUrl at the
 * extracted file, so later steps work with local paths. CAD files are skipped when the settings
 * file marks a parts assembly. Extraction is skipped when the target file already exists, while
 * SourceUrl is still updated.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.SharedTypes;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Utilities.Wrappers;
using SystemWrapper.IO;
using IFileWrap = SystemWrapper.IO.IFileWrap;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class ZipFileDecompressionMiddleware : IRequestMiddleware
    {
        #region Fields

        private const string TargetFileExtension = ".zip";

        private readonly IApplicationDataService applicationDataService;
        private readonly IFileWrap fileWrap;
        private readonly IZipFileWrap zipFileWrap;
        private readonly ISettingsFileParser settingsFileParser;
        
        #endregion

        #region Constructors

        public ZipFileDecompressionMiddleware(IApplicationDataService applicationDataService, IZipFileWrap zipFileWrap,
            IFileWrap fileWrap, ISettingsFileParser settingsFileParser)
        {
            this.applicationDataService = applicationDataService;
            this.zipFileWrap = zipFileWrap; 
            this.fileWrap = fileWrap;
            this.settingsFileParser = settingsFileParser;
        }
        
        #endregion

        #region Methods

        public Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            progress.Report(PipelineStateChangedEventArgs.Unpacking());
          
            var sa = context.Action.Artifacts;
            for (var i = 0; i < sa.Length; ++i)
            {
                // In a parts assembly the CAD artifact keeps its original SourceUrl and is not
                // extracted.
                if (sa[i].FileType == ArtifactType.CadFile && IsPartsAssembly(sa))
                  continue;

                // Only names ending in ".zip", compared case-insensitively, are handled. "a.ZIP"
                // matches, while "a.zip.bak" does not.
                var sourceFileName = applicationDataService.GetArtifactFileName(context.Action, i);
                if (!string.Equals(
                        Path.GetExtension(sourceFileName),
                        TargetFileExtension,
                        StringComparison.OrdinalIgnoreCase))
                    continue;

                var tmpDirectory = Path.GetDirectoryName(sourceFileName);
                var archiveFileName = zipFileWrap.GetArchivedFileName(sourceFileName);
                // The extracted name is joined with the zip's folder, so "C:\t\a.zip" holding
                // "a.cad" gives "C:\t\a.cad".
                var archivedFileFullPath = Path.Combine(tmpDirectory, archiveFileName);
                // Set before the existence check, so SourceUrl points at the extracted file even
                // when extraction is skipped.
                sa[i].SourceUrl = archivedFileFullPath;

                if (fileWrap.Exists(archivedFileFullPath))
                    continue;

                zipFileWrap.ExtractToDirectory(sourceFileName, tmpDirectory);
            }
           
            return Task.CompletedTask;
        }

        private bool IsPartsAssembly(Artifact[] artifacts)
        {
            // Only the first settings artifact is consulted, read from its current SourceUrl.
            var settingsArtifact = artifacts.Where(t => t.FileType == ArtifactType.SettingsFile).FirstOrDefault();
            return settingsArtifact != null && settingsFileParser.IsPartsAssembly(settingsArtifact.SourceUrl);
        }

        #endregion
    }
}
