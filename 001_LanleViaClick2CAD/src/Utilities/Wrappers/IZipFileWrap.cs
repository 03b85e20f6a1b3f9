/*
 * Zip extraction into a folder and an archived-file-name lookup, behind an interface.
 */
namespace LanleVia.Click2CAD.Utilities.Wrappers
{
    public interface IZipFileWrap
    {
        void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName);

        string GetArchivedFileName(string archiveFileName);
    }
}
