/*
 * A pipeline step that launches the action's executable with a command line built from the other
 * artifacts. The executable artifact's SourceUrl must name an existing file, or the returned task
 * is faulted with FileNotFoundException. Driver and driver-helper files are first copied into a
 * freshly cleared driver temp folder, and the copied driver path is passed as /DLL. The attribute
 * file is left out when the settings file marks a parts assembly. The process is started without
 * waiting, so the task completes once it is launched.
 */
using LanleVia.SharedTypes;
using CommonServiceLocator;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.Utilities.Wrappers;
using SystemWrapper.IO;
using IFileWrap = SystemWrapper.IO.IFileWrap;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class InsertionMiddleware : IRequestMiddleware
    {
        #region Fields

        private readonly IApplicationDataService applicationDataService;
        private readonly IFileWrap fileWrap;
        private readonly ISettingsFileParser settingsFileParser;
        private readonly IProcessWrap processWrap;

        #endregion

        #region Constructors

        public InsertionMiddleware(IApplicationDataService applicationDataService, IFileWrap fileWrap, 
            ISettingsFileParser settingsFileParser, IProcessWrap processWrap)
        {
            this.fileWrap = fileWrap;
            this.applicationDataService = applicationDataService;
            this.settingsFileParser = settingsFileParser;
            this.processWrap = processWrap;
        }
        
        #endregion
        
        #region Methods

        public Task Invoke(RequestContext context, IProgress<DataTypes.PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            // SourceUrl is used here as a local file path, since it is checked with
            // fileWrap.Exists.
            string executablePath = context.Action.GetArtifactByType(ArtifactType.ExecutableFile)?.SourceUrl;
            if (string.IsNullOrEmpty(executablePath) || !fileWrap.Exists(executablePath))
            {
                // A faulted task is returned instead of throwing, so the failure surfaces where
                // the pipeline awaits this step.
                return Task.FromException(new FileNotFoundException("The executable file was not found."));
            }

            var driverFilePath = SetupInsertionDriver(context.Action);

            // Each option starts with a space and is empty when its artifact is absent, so the
            // parts join directly into one string.
            var dllOption = driverFilePath != null ? $" /DLL:\"{driverFilePath}\"" : string.Empty;
            var cadFileOption = context.Action.GetArtifactByType(ArtifactType.CadFile)?.SourceUrl is {} cadFileSourceUrl ? $" /CAD_FILE:\"{cadFileSourceUrl}\"" : string.Empty;
            
            var attributeFileSource = context.Action.GetArtifactByType(ArtifactType.AttributeFile)?.SourceUrl;
            var attributeFileOption = attributeFileSource != null && !IsPartsAssembly(context.Action.Artifacts) ? $" /ATT_FILE:\"{attributeFileSource}\"" : string.Empty;

            var settingsFileOption = context.Action.GetArtifactByType(ArtifactType.SettingsFile)?.SourceUrl is {} settingsFileSourceUrl ? $" /SET_FILE:\"{settingsFileSourceUrl}\"" : string.Empty;
            // Example: with a driver and a CAD file, culture 7, usage 2 and section 3, this gives
            // /i /DLL:"<temp>\d.dll" /CAD_FILE:"C:\x\a.cad" /L:7 /L_USAGE:2 /L_SECTION:3.
            var paras = $"/i{dllOption}{cadFileOption}{attributeFileOption} /L:{context.Action.CultureId} /L_USAGE:{context.Action.UsageId} /L_SECTION:{context.Action.SectionId}{settingsFileOption}"; 
            processWrap.Start(executablePath, paras);
            return Task.CompletedTask;
        }

        private bool IsPartsAssembly(Artifact[] artifacts)
        {
            // Only the first settings artifact is consulted.
            var settingsArtifact = artifacts.Where(t => t.FileType == ArtifactType.SettingsFile).FirstOrDefault();
            return settingsArtifact != null && settingsFileParser.IsPartsAssembly(settingsArtifact.SourceUrl);
        }

        private string SetupInsertionDriver(DirectInsertAction request)
        {
            // Clearing the folder first keeps driver files from an earlier action out of this one.
            applicationDataService.ClearDriverTempSafe();
            var driverTemp = applicationDataService.GetDriverTempPath();
            string driverTempDllFilePath = null;

            foreach (var artifact in request.Artifacts)
            {
                var fileType = artifact.FileType;
                if (fileType != ArtifactType.DriverFile && fileType != ArtifactType.DriverHelperFile) continue;

                var filePath = artifact.SourceUrl;
                if (string.IsNullOrEmpty(filePath) || !fileWrap.Exists(filePath)) continue;
                
                // The file name is kept and the folder is replaced, so "C:\src\drv.dll" becomes
                // "<driverTemp>\drv.dll".
                var driverFile = Path.Combine(driverTemp, Path.GetFileName(filePath));
                // Only a driver file that exists is recorded. If several do, the last one in
                // artifact order is passed, and the result is null when there is none.
                if (fileType == ArtifactType.DriverFile) driverTempDllFilePath = driverFile;
                fileWrap.SafeCopy(filePath, driverFile);
            }
            
            return driverTempDllFilePath;
        }

        #endregion
    } 
}
