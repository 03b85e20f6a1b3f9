// Stand-in for the SystemWrapper package's file wrapper (not served here): the members the
// project calls, each handed on to System.IO.File.
using System.IO;

namespace SystemWrapper.IO
{
    public interface IFileWrap
    {
        bool Exists(string path);

        void Delete(string path);

        void Copy(string sourceFileName, string destFileName);
    }

    public class FileWrap : IFileWrap
    {
        public bool Exists(string path) => File.Exists(path);

        public void Delete(string path) => File.Delete(path);

        public void Copy(string sourceFileName, string destFileName) => File.Copy(sourceFileName, destFileName);
    }
}
