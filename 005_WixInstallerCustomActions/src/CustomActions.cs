/*
 * Installer custom actions that run after install and after uninstall. After install, each listed
 * product code that is found installed is removed with a silent msiexec uninstall, and a
 * fixed-name startup shortcut is deleted along with the shortcut that the shortcut service
 * handles. The install action fails only when legacy removal throws. After uninstall, per-user
 * local and roaming data folders are deleted and the startup shortcut is removed; errors are
 * logged and the action still reports success. Both actions use the same two static service
 * instances.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using LanleVia.Click2CAD;
using LanleVia.Click2CAD.Model;
using SystemWrapper.IO;

namespace WixInstaller.CustomActions
{
    public class CustomActions
    {
        private static readonly ICommonDataService commonDataService = new CommonDataService(new DirectoryWrap(), new FileWrap());
        private static readonly IShortcutService shortcutService = new ShortcutService();

        /// <summary>
        /// Codes are checked in array order, and each installed one is fully uninstalled before the
        /// next is checked.
        /// </summary>
        public static string[] LegacyProductCodes =
        {
            "{1E320F8E-D890-4196-97BD-25B75A743C13}",
            "{2CF5985F-7A0D-428F-AECF-74AA373137BB}",
            "{0B8E482B-F7F6-4598-856F-FFE49B231CE6}",
            "{7179E87F-BA13-4406-94FD-FC7FAFF8F800}",
            "{1E053B89-F3EB-43F3-870E-BC010D205B17}",
            "{C69EBC37-30C6-4D4D-80AA-F72B3556B255}",
            "{7875A2D4-3CCE-4026-ADA3-5671F62E9782}"
        };

        [CustomAction]
        public static ActionResult AfterInstall(Session session)
        {
            session.Log("AfterInstall CustomAction");

            var uninstallSucceeded = RemoveLegacyVersions(session);
            shortcutService.DeleteShortcut(Environment.SpecialFolder.Startup);

            // Only an exception during legacy removal fails the install; shortcut deletion does
            // not change the result.
            return !uninstallSucceeded ? ActionResult.Failure : ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult AfterUninstall(Session session)
        {
            session.Log("AfterUninstall CustomAction");

            RemoveAppData(session);
            shortcutService.DeleteShortcut(Environment.SpecialFolder.Startup);

            // Success is returned even when app data removal logged exceptions, because
            // RemoveAppData catches them itself.
            return ActionResult.Success;
        }

        private static bool RemoveLegacyVersions(Session session)
        {
            try
            {
                foreach (var productCode in LegacyProductCodes)
                {
                    session.Log("Checking legacy productCode: " + productCode);

                    // Codes that are not installed are skipped without starting msiexec.
                    if (!InstallationUtils.IsSoftwareInstalled(productCode))
                    {
                        continue;
                    }

                    session.Log("Uninstalling legacy version: " + productCode);

                    // The /x switch uninstalls by product code, /qn suppresses all installer UI,
                    // and the runas verb requests elevation.
                    var processStartInfo = new ProcessStartInfo("msiexec", $"/x {productCode} /qn")
                    {
                        Verb = "runas"
                    };
                    using var process = new Process { StartInfo = processStartInfo };
                    process.Start();
                    // Waiting makes the uninstalls run one at a time. The exit code is not read,
                    // so only an exception makes this method return false.
                    process.WaitForExit();
                }

                return true;
            }
            catch (Exception e)
            {
                session.Log("Exception in RemoveLegacyVersions: " + e);
                // An exception ends the loop, so any codes after the failing one are not checked.
                return false;
            }
            finally
            {
                // Runs whether the loop finished or threw, so the legacy shortcut is removed in
                // both cases.
                DeleteLegacyStartupShortcut(session);
            }
        }

        public static void DeleteLegacyStartupShortcut(Session session)
        {
            DeleteLegacyShortcut(session, Environment.SpecialFolder.Startup);
        }

        public static void DeleteLegacyShortcut(Session session, Environment.SpecialFolder folder)
        {
            // The shortcut is looked up by a fixed file name inside the given special folder.
            var legacyShortcutPath = Path.Combine(Environment.GetFolderPath(folder), "LanleVia Click2CAD.lnk");
            var legacyShortcutFileInfo = new FileInfo(legacyShortcutPath);
            if (!legacyShortcutFileInfo.Exists)
                return;

            try
            {
                legacyShortcutFileInfo.Delete();
            }
            catch (Exception e)
            {
                // Deletion errors are only logged, so the calling action carries on.
                session.Log("Exception in DeleteLegacyStartupShortcut: " + e);
            }
        }

        private static void RemoveAppData(Session session)
        {
            var localAppDataPath = commonDataService.GetLocalAppDataPath();

            try
            {
                if (System.IO.Directory.Exists(localAppDataPath))
                {
                    // Only subfolders whose name contains the executable name are removed, and
                    // other subfolders are kept.
                    foreach (var subDir in System.IO.Directory.EnumerateDirectories(localAppDataPath).Where(name => name.Contains("LanleVia_Click2CAD.exe")))
                    {
                        DeleteDirectory(subDir);
                    }

                    // If no nested dirs then there is no user configurations so can remove the root directory
                    if (!System.IO.Directory.EnumerateDirectories(localAppDataPath).Any())
                    {
                        // Files lying directly in the root do not block this, since
                        // DeleteDirectory removes them as well.
                        DeleteDirectory(localAppDataPath);
                    }
                }
            }
            catch (Exception e)
            {
                session.Log("Exception while trying to remove app data folders: " + e);
            }

            // The roaming path has its own try block, so a failure in the local cleanup does not
            // skip it.
            var roamingAppDataPath = commonDataService.GetRoamingAppDataPath();
            try
            {
                if (System.IO.Directory.Exists(roamingAppDataPath))
                    DeleteDirectory(roamingAppDataPath);
            }
            catch (Exception e)
            {
                session.Log("Exception while trying to delete cache folder: " + e);
            }
        }

        /// <summary>
        /// Removes a tree depth-first: files first, then each subfolder recursively, then the
        /// now-empty folder itself.
        /// </summary>
        private static void DeleteDirectory(string path)
        {
            var files = System.IO.Directory.GetFiles(path);
            var subdirs = System.IO.Directory.GetDirectories(path);

            foreach (var filename in files)
            {
                // Clearing attributes such as read-only lets File.Delete succeed on those files.
                System.IO.File.SetAttributes(filename, FileAttributes.Normal);
                System.IO.File.Delete(filename);
            }

            foreach (var subdir in subdirs)
            {
                DeleteDirectory(subdir);
            }

            // A non-recursive delete is enough because the contents were removed above. If
            // anything remains it throws, and the caller's catch logs it.
            System.IO.Directory.Delete(path, false);
        }
    }
}
