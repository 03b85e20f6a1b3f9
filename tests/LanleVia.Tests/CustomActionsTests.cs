/*
 * Runs the installer's custom actions directly, with a Session that appends every logged message
 * to a StringBuilder, after the constructor isolates the environment. The uninstall test builds
 * folders under the local and roaming data paths and checks which ones AfterUninstall deletes. The
 * install tests read the log for the legacy product checks, and create a registry uninstall key
 * for one legacy product so that its removal fails. Membership in the Registry collection keeps
 * xUnit from running these tests in parallel with the other tests in that collection.
 */
using System;
using System.IO;
using System.Text;
using LanleVia.Click2CAD.Model;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using SystemWrapper.IO;
using WixInstaller.CustomActions;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Jobs 19 and 20: the installer's custom actions, with the stand-in session msiexec would give.
    /// </summary>
    [Collection("Registry")]
    public class CustomActionsTests
    {
        private readonly StringBuilder log = new StringBuilder();
        private readonly Session session;
        private readonly CommonDataService dataService = new CommonDataService(new DirectoryWrap(), new FileWrap());

        public CustomActionsTests()
        {
            TestEnvironment.Isolate();
            this.session = new Session(message => this.log.AppendLine(message));
        }

        [Fact]
        public void AfterUninstallRemovesUserConfigFoldersAndRoamingData()
        {
            var local = this.dataService.GetLocalAppDataPath();
            // A per-version user settings folder: its parent must go along with it, while the
            // unrelated sibling OtherProgram stays.
            var userConfig = Path.Combine(local, "LanleVia_Click2CAD.exe_Url_x1y2", "1.0.0.0");
            var otherProgram = Path.Combine(local, "OtherProgram");
            var cache = Path.Combine(this.dataService.GetRoamingAppDataPath(), "Cache");
            Directory.CreateDirectory(userConfig);
            Directory.CreateDirectory(otherProgram);
            Directory.CreateDirectory(cache);
            File.WriteAllText(Path.Combine(userConfig, "user.config"), "<configuration />");
            File.WriteAllText(Path.Combine(cache, "artifact.dll"), "x");

            Assert.Equal(ActionResult.Success, CustomActions.AfterUninstall(this.session));

            Assert.False(Directory.Exists(Path.GetDirectoryName(userConfig)));
            Assert.True(Directory.Exists(otherProgram));
            // The whole roaming data folder goes, not just its Cache folder.
            Assert.False(Directory.Exists(this.dataService.GetRoamingAppDataPath()));

            // Once the only unrelated folder is gone, a second run removes the local data folder
            // itself.
            Directory.Delete(otherProgram);
            Assert.Equal(ActionResult.Success, CustomActions.AfterUninstall(this.session));
            Assert.False(Directory.Exists(local));
        }

        [Fact]
        public void AfterInstallSucceedsWithoutLegacyProducts()
        {
            Assert.Equal(ActionResult.Success, CustomActions.AfterInstall(this.session));
            // With no legacy key present, the first legacy code is logged as checked and no
            // uninstall is logged.
            Assert.Contains("Checking legacy productCode: " + CustomActions.LegacyProductCodes[0], this.log.ToString());
            Assert.DoesNotContain("Uninstalling", this.log.ToString());
        }

        [Fact]
        public void AfterInstallFailsWhenLegacyRemovalThrows()
        {
            var productCode = CustomActions.LegacyProductCodes[2];
            // An empty Uninstall key for the third legacy code in the 64-bit machine view makes
            // AfterInstall try to remove that product. The removal throws and is logged, and the
            // action returns Failure.
            var keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode;
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                localMachine.CreateSubKey(keyPath).Dispose();
            try
            {
                Assert.Equal(ActionResult.Failure, CustomActions.AfterInstall(this.session));
                Assert.Contains("Uninstalling legacy version: " + productCode, this.log.ToString());
                Assert.Contains("Exception in RemoveLegacyVersions", this.log.ToString());
            }
            finally
            {
                // The key is deleted in finally, with throwOnMissingSubKey false, so a failing
                // assert does not leave it behind for other registry tests.
                using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    localMachine.DeleteSubKey(keyPath, false);
            }
        }
    }
}
