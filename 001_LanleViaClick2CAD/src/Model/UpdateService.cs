/*
 * Decides whether the running copy can be updated, downloads the update package into the
 * application temp folder, and launches an updater extracted from the resources. The update URL is
 * built once in the constructor from a configured format string. The downloaded file takes its
 * name from the Content-Disposition header, reduced to a bare file name before writing.
 * StartUpdater passes the assembly title and the package path to the updater, then closes the
 * application.
 */
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace LanleVia.Click2CAD.Model
{
    public class UpdateService : IUpdateService
    {
        public string UpdateAddress { get; }

        private readonly IApplicationDataService applicationDataService;
        private readonly IApplicationService applicationService;
        private readonly IProxyWebClientFacory webClientFactory;

        public UpdateService(IApplicationService applicationService, IApplicationDataService applicationDataService, IProxyWebClientFacory webClientFactory)
        {
            this.applicationDataService = applicationDataService;
            this.webClientFactory       = webClientFactory;
            this.applicationService     = applicationService;

            // Format placeholder {0} receives LegacyProductName and {1} receives ProductVersion.
            UpdateAddress = string.Format(Properties.Settings.Default.UpdateUrl, applicationService.LegacyProductName, applicationService.ProductVersion);
        }

        public bool CanInstallUpdate()
        {
            if (!applicationService.IsInstalledAssembly)
            {
                return false;
            }

            try
            {
                // Reading the install folder's access control list works as a probe. Only
                // UnauthorizedAccessException means "cannot install"; any other exception reaches
                // the caller.
                _ = Directory.GetAccessControl(applicationService.AssemblyLocation);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        [CanBeNull]
        public async Task<string?> DownloadUpdateAsync(IProgress<UpdateDownloadProgressChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            // The client is disposed when the method ends, after the response headers have been
            // read.
            using var webClient = webClientFactory.New();

            webClient.DownloadProgressChanged += (sender, args) => progress.Report(new UpdateDownloadProgressChangedEventArgs(args.ProgressPercentage));
            byte[] data = await webClient.DownloadDataTaskAsync(UpdateAddress, cancellationToken);
            // 'attachment; filename="setup.msi"' becomes "setup.msi". Only that exact prefix is
            // removed, and a missing header gives null, which SaveDataToTemp rejects.
            string? fileName = webClient.ResponseHeaders["Content-Disposition"]?.Replace("attachment; filename=", string.Empty).Replace("\"", string.Empty);

            return SaveDataToTemp(data, fileName);
        }

        public bool StartUpdater(string updatePath)
        {
            if (string.IsNullOrEmpty(updatePath))
            {
                throw new ArgumentNullException(updatePath);
            }

            string? mutexName = AssemblyExtension.GetCustomAttribute<AssemblyTitleAttribute>(Assembly.GetExecutingAssembly()).Title;
            string updaterPath = applicationDataService.ExtractResourceToTemp(GetUpdaterResourcePath());
            // Each argument is quoted so paths and titles containing spaces arrive as one
            // argument.
            var arguments = $"\"{mutexName}\" \"{updatePath}\"";

            var startInfo = new ProcessStartInfo(updaterPath, arguments)
            {
                LoadUserProfile = true,
                WorkingDirectory = Path.GetDirectoryName(updaterPath) ?? string.Empty
            };

            _ = Process.Start(startInfo);
            // Shuts the application down right after starting the updater; the method returns true
            // whenever it gets this far.
            App.CloseApplication();

            return true;
        }

        private string GetUpdaterResourcePath()
        {
            return @"Resources/Updater/Release/LanleVia.Click2CAD.Updater.exe";
        }

        private string SaveDataToTemp(byte[] data, string? fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            // Keeping only the final part means "..\x.exe" becomes "x.exe", so the file lands
            // directly in the temp folder; "." and ".." are rejected next.
            string baseFileName = Path.GetFileName(fileName);

            if (string.IsNullOrEmpty(baseFileName) || baseFileName == "." || baseFileName == "..")
            {
                throw new ArgumentException("Invalid file name.", nameof(fileName));
            }

            string absoluteFileName = Path.Combine(applicationDataService.GetAppTempPath(), baseFileName);

            // FileMode.Create replaces any earlier file with the same name.
            using (var fs = new FileStream(absoluteFileName, FileMode.Create))
            {
                fs.Write(data, 0, data.Length);
            }

            return absoluteFileName;
        }
    }
}
