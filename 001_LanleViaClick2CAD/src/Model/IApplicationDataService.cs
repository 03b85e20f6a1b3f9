/*
 * Extends the common data service with temp paths, clearing of the cache and driver temp, artifact
 * file names and extraction of resources to temp.
 */
using LanleVia.SharedTypes;

namespace LanleVia.Click2CAD.Model
{
    public interface IApplicationDataService : ICommonDataService
    {
        void ClearCache();

        void ClearDriverTempSafe();

        string GetArtifactFileName(DirectInsertAction action, int index);

        string GetDriverTempPath();

        string GetAppTempPath();

        string ExtractResourceToTemp(string resourcePath);
    }
}
