/*
 * Injectable wrapper around ZipFile that extracts an archive, or reads the file name of its first
 * entry.
 */
using System.IO.Compression;
using System.Linq;

namespace LanleVia.Click2CAD.Utilities.Wrappers
{
#pragma warning disable CA1812 // Instantiated by dependency injection
    public class ZipFileWrap : IZipFileWrap
#pragma warning restore CA1812
    {
        public void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
        }

        public string GetArchivedFileName(string archiveFileName)
        {
            // The archive is opened read-only and closed by the using block before the name is
            // returned.
            using (ZipArchive zipArchive = ZipFile.OpenRead(archiveFileName))
            {
                var zipArchiveEntry = zipArchive.Entries.FirstOrDefault();
                if (zipArchiveEntry == null)
                {
                    // An archive with no entries is treated as an error rather than returning
                    // null.
                    throw new System.Exception($"The {archiveFileName} archive does not contain any files.");
                }

                // Name is the entry's file name without any folder path inside the archive.
                return zipArchiveEntry.Name;
            }
        }
    }
}
