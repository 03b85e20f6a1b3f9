using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using SystemWrapper.IO;

namespace LanleVia.Click2CAD.Model
{
    public class CommonDataService : ICommonDataService
    {
        private const string CompanyFolder = "LanleVia";

        private const string ProductFolder = "Click2CAD";

        public CommonDataService(IDirectoryWrap directoryWrap, IFileWrap fileWrap)
        {
            this.DirectoryWrap = directoryWrap;
            this.FileWrap = fileWrap;
        }

        protected IDirectoryWrap DirectoryWrap { get; }

        protected IFileWrap FileWrap { get; }

        /// <summary>
        /// The local folder where .NET keeps the user settings of the company's programs.
        /// </summary>
        public string GetLocalAppDataPath()
        {
            return LocalAppDataPath;
        }

        public string GetRoamingAppDataPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyFolder, ProductFolder);
        }

        public string GetAppTempPath()
        {
            var path = Path.Combine(Path.GetTempPath(), CompanyFolder, ProductFolder);
            this.CreateDirectoryIfNecessary(path);

            return path;
        }

        /// <summary>
        /// Saves the main window's handle, where a second copy of the program finds it.
        /// </summary>
        public void SaveMainWindowHandle()
        {
            var handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            var handleFile = GetMainWindowHandleFile();
            this.CreateDirectoryIfNecessary(Path.GetDirectoryName(handleFile));
            File.WriteAllText(handleFile, handle.ToInt64().ToString());
        }

        /// <summary>
        /// Copies the manifest resource of that name from the assembly of this service's class to
        /// the temp folder, and returns the file's path.
        /// </summary>
        public string ExtractResourceToTemp(string resourcePath)
        {
            var filePath = Path.Combine(this.GetAppTempPath(), Path.GetFileName(resourcePath));
            using (var resource = this.GetType().Assembly.GetManifestResourceStream(resourcePath))
            {
                if (resource == null)
                    throw new FileNotFoundException("Resource not found.", resourcePath);

                using (var file = File.Create(filePath))
                    resource.CopyTo(file);
            }

            return filePath;
        }

        private static string LocalAppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyFolder);

        internal static string GetMainWindowHandleFile()
        {
            return Path.Combine(LocalAppDataPath, SingleInstance.ApplicationName + ".hwnd");
        }

        /// <summary>
        /// Deletes everything in the folder; with safe set, what cannot be deleted stays and no
        /// error is reported.
        /// </summary>
        protected void ClearDirectory(string path, bool safe)
        {
            if (!this.DirectoryWrap.Exists(path))
                return;

            foreach (var file in this.DirectoryWrap.GetFiles(path))
                Delete(() => this.FileWrap.Delete(file), safe);

            foreach (var directory in this.DirectoryWrap.GetDirectories(path))
                Delete(() => this.DirectoryWrap.Delete(directory, true), safe);
        }

        protected void CreateDirectoryIfNecessary(string path)
        {
            if (!this.DirectoryWrap.Exists(path))
                this.DirectoryWrap.CreateDirectory(path);
        }

        private static void Delete(Action delete, bool safe)
        {
            try
            {
                delete();
            }
            catch when (safe)
            {
            }
        }
    }
}
