/*
 * Builds the path of "Click2CAD.lnk" inside a given special folder and checks for, creates or
 * deletes the shortcut there. Creation goes through the late-bound WScript.Shell COM object and
 * points the shortcut at the running program's file.
 */
using System;
using System.IO;
using System.Reflection;

namespace LanleVia.Click2CAD.Model
{
    public class ShortcutService : IShortcutService
    {
        private const string ShortcutName = "Click2CAD.lnk";

        public bool ShortcutExists(Environment.SpecialFolder folder)
        {
            return File.Exists(GetShortcutPath(folder));
        }

        /// <summary>
        /// Creates the shortcut to the running program through the Windows shell.
        /// </summary>
        public void CreateShortcut(Environment.SpecialFolder folder, string arguments)
        {
            // The entry assembly is null when managed code is started from an unmanaged host, so
            // the executing assembly serves as the fallback.
            var targetPath = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
            // Passing true makes GetTypeFromProgID throw when the ProgID is not registered, rather
            // than return null.
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
            // The shell's CreateShortcut opens an existing file at that path, so Save overwrites
            // the old shortcut.
            var shortcut = shell.CreateShortcut(GetShortcutPath(folder));
            shortcut.TargetPath = targetPath;
            shortcut.Arguments = arguments;
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
            shortcut.Save();
        }

        public void DeleteShortcut(Environment.SpecialFolder folder)
        {
            var path = GetShortcutPath(folder);
            if (File.Exists(path))
                File.Delete(path);
        }

        private static string GetShortcutPath(Environment.SpecialFolder folder)
        {
            return Path.Combine(Environment.GetFolderPath(folder), ShortcutName);
        }
    }
}
