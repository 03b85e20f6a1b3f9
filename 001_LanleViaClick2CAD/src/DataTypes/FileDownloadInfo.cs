/*
 * One file of a multi-file download: its name, its position within the set, the set's file count
 * and the artifact URL.
 */
namespace LanleVia.Click2CAD.DataTypes
{
    public class FileDownloadInfo
    {
        public FileDownloadInfo(string fileName, int fileNumber, int fileCount, string artifactUrl)
        {
            FileName = fileName;
            FileNumber = fileNumber;
            FileCount = fileCount;
            ArtifactUrl = artifactUrl;
        }

        public int FileCount { get; }
        public string FileName { get; }
        public int FileNumber { get; }
        public string ArtifactUrl { get; }
    }
}
