/*
 * Directory deletion that never throws: a missing directory is skipped, and a failed delete is
 * retried once after a short pause before the error is dropped.
 */
using System.Threading;
using SystemWrapper.IO;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    internal static class DirectoryWrapExtension
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {

        internal static void SafeDelete(this IDirectoryWrap directoryWrap, string path, bool recursive = true)
        {
            // A path that does not exist returns early, so Delete is only attempted on existing
            // directories.
            if (!directoryWrap.Exists(path))
            {
                return;
            }

            try
            {
                directoryWrap.Delete(path, recursive);
            }
            catch
            {
                //Fallback if the file is Locked/Unauthorized or do not exist
                Thread.Sleep(1);
                try
                {
                    // This second attempt runs after a one-millisecond sleep; if it also fails,
                    // the exception is swallowed and the directory may remain.
                    directoryWrap.Delete(path, recursive);
                }
                catch
                {
                }
            }
        }
    }
}
