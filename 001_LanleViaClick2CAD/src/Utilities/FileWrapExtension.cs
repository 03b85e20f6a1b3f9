/*
 * File operations that never throw: SafeDelete and SafeCopy both return silently when the source
 * is missing and swallow any exception from the wrapped file API.
 */
using SystemWrapper.IO;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    internal static class FileWrapExtension
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        internal static void SafeDelete(this IFileWrap fileWrap, string path)
        {
            // A missing file returns early, so Delete runs only when Exists reports the path.
            if (!fileWrap.Exists(path))
            {
                return;
            }

            try
            {
                fileWrap.Delete(path);
            }
            catch
            {
                //Fallback if the file is Locked/Unauthorized or do not exist
            }
        }

        internal static void SafeCopy(this IFileWrap fileWrap, string sourceFileName, string destFileName)
        {
            // Only the source is checked here; any failure writing the destination falls into the
            // catch below and is ignored.
            if (!fileWrap.Exists(sourceFileName))
            {
                return;
            }

            try
            {
                fileWrap.Copy(sourceFileName, destFileName);
            }
            catch
            {
                //Fallback if the file is Locked/Unauthorized or do not exist
            }
        }
    }
}
