// Stand-in for the SystemWrapper package's directory wrapper (not served here): the members the
// project calls, each handed on to System.IO.Directory.
using System.IO;

namespace SystemWrapper.IO
{
    public interface IDirectoryWrap
    {
        bool Exists(string path);

        void CreateDirectory(string path);

        void Delete(string path, bool recursive);

        string[] GetFiles(string path);

        string[] GetDirectories(string path);

        string[] GetFileSystemEntries(string path);
    }

    public class DirectoryWrap : IDirectoryWrap
    {
        public bool Exists(string path) => Directory.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public void Delete(string path, bool recursive) => Directory.Delete(path, recursive);

        public string[] GetFiles(string path) => Directory.GetFiles(path);

        public string[] GetDirectories(string path) => Directory.GetDirectories(path);

        public string[] GetFileSystemEntries(string path) => Directory.GetFileSystemEntries(path);
    }
}
