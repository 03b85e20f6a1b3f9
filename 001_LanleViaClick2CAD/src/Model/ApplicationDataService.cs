/*
 * Works out and creates the folders under the roaming application data folder where downloaded
 * artifacts and driver temp files are cached, and empties or inspects them. Each path getter
 * creates its folder before returning, so callers can write into it at once. GetArtifactFileName
 * relies on GetArtifactCachePath, which picks a subfolder from the artifact's type. It then
 * appends either the file name taken from the source URL, with the query string removed, or a
 * fixed name for settings files. Directory work goes through the wrapped directory object or the
 * base class helpers.
 */
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Utilities;
using LanleVia.SharedTypes;
using System;
using System.IO;
using System.Linq;
using LanleVia.Click2CAD.DataTypes;
using SystemWrapper.IO;
using File = System.IO.File;

namespace LanleVia.Click2CAD.Model
{
    public class ApplicationDataService : CommonDataService, IApplicationDataService
    {
        public ApplicationDataService(IDirectoryWrap directoryWrap, IFileWrap fileWrap)
            : base(directoryWrap, fileWrap)
        {
        }

        /// <summary>
        /// Differs from ClearDriverTempSafe only in the folder and in the flag passed to
        /// ClearDirectory.
        /// </summary>
        public void ClearCache()
        {
            ClearDirectory(GetAppCachePath(), false);
        }

        public void ClearDriverTempSafe()
        {
            ClearDirectory(GetDriverTempPath(), true);
        }

        public string GetAppCachePath()
        {
            // Joined with a literal backslash rather than Path.Combine, so the result is the
            // roaming folder, then a backslash, then the configured cache folder name.
            string path = GetRoamingAppDataPath() + $@"\{Properties.Settings.Default.CacheFolder}";
            CreateDirectoryIfNecessary(path);

            return path;
        }

        /// <summary>
        /// The file name where the artifact will be cached.
        /// </summary>
        [CanBeNull]
        public string GetArtifactFileName(DirectInsertAction action, int index)
        {
            // Null when the index is past the end, the entry is null, the action has no unique id,
            // or a helper file has no driver to sit beside.
            string? path = GetArtifactCachePath(action.Artifacts, index, action.UniqueId);

            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (!DirectoryWrap.Exists(path))
            {
                DirectoryWrap.CreateDirectory(path);
            }

            Artifact artifact = action.Artifacts[index];
            // Drops the query string, so ".../tools/foo.dll?token=1" becomes ".../tools/foo.dll"
            // and the file name is "foo.dll".
            string relativeUrl = artifact.SourceUrl.Split('?')[0];

            // A settings file always gets the same fixed name, whatever its URL.
            return artifact.FileType == ArtifactType.SettingsFile ? Path.Combine(path, "SettingsFile.xml") : Path.Combine(path, Path.GetFileName(relativeUrl));
        }

        [CanBeNull]
        public string GetDriverTempPath()
        {
            // Nests Drivers and then the action temp folder inside the cache folder;
            // GetAppCachePath has already created the cache folder itself.
            string path = Path.Combine(GetAppCachePath(), Properties.Settings.Default.DriversFolder, Properties.Settings.Default.ActionTempFolder);
            CreateDirectoryIfNecessary(path);

            return path;
        }

        public bool IsCacheEmpty()
        {
            string path = GetAppCachePath();

            // True when the cache folder holds neither files nor subfolders.
            return !DirectoryWrap.GetFileSystemEntries(path).Any();
        }

        [CanBeNull]
        private string? GetArtifactCachePath(Artifact[] artifacts, int index, string uniqueId)
        {
            if (index >= artifacts.Length || artifacts[index] == null || string.IsNullOrEmpty(uniqueId))
            {
                return null;
            }

            Artifact artifact = artifacts[index];
            string relativePath;

            switch (artifact.FileType)
            {
                case ArtifactType.DriverFile:
                case ArtifactType.ExecutableFile:
                    // A driver or executable at ".../foo.exe?x=1" with version "1.2" maps to
                    // Drivers\foo\1.2 under the cache, so each version gets its own folder.
                    relativePath = Path.Combine(Properties.Settings.Default.DriversFolder, Path.GetFileNameWithoutExtension(artifact.SourceUrl.Split('?')[0]), artifact.Version);

                    break;
                case ArtifactType.DriverHelperFile:
                    // A helper file goes into the folder of the first driver file in the same
                    // action, using the driver's name and the helper's own version.
                    Artifact? driver = artifacts.FirstOrDefault(t => t.FileType == ArtifactType.DriverFile);

                    if (driver == null)
                    {
                        return null;
                    }

                    relativePath = Path.Combine(Properties.Settings.Default.DriversFolder, Path.GetFileNameWithoutExtension(driver.SourceUrl.Split('?')[0]), artifact.Version);

                    break;
                case ArtifactType.LocalesFile:
                    // Locale files follow the same name-then-version layout under the locales
                    // folder.
                    relativePath = Path.Combine(Properties.Settings.Default.LocalesFolder, Path.GetFileNameWithoutExtension(artifact.SourceUrl.Split('?')[0]), artifact.Version);

                    break;
                case ArtifactType.AttributeFile:
                case ArtifactType.SettingsFile:
                default:
                    // Attribute files, settings files and any other type share one folder for each
                    // insert action, keyed by its unique id.
                    relativePath = Path.Combine(Properties.Settings.Default.InsertsFolder, uniqueId);

                    break;
            }

            return Path.Combine(GetAppCachePath(), relativePath);
        }
    }
}
