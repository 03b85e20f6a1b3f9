/*
 * Runs the built updater under mono with a process name and an installer path, then reads which
 * arguments a fake installer got. Each test instance gets its own temporary folder. The installer
 * is a shell script that writes its arguments in brackets to started.txt beside itself, so
 * "[/update]" means it got that flag alone, "[]" means no arguments, and a missing file means it
 * never ran.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Job 14: the built updater, run under Mono, starts the installer once the named process is gone.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));

        public UpdaterTests() => Directory.CreateDirectory(this.folder);

        public void Dispose() => Directory.Delete(this.folder, true);

        private string CreateInstaller(string name)
        {
            var path = Path.Combine(this.folder, name);
            File.WriteAllText(path, "#!/bin/sh\necho \"[$*]\" > \"$(dirname \"$0\")/started.txt\"\n");
            // The script needs the execute bit before the updater tries to start it.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        private string RunUpdater(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanleVia.Click2CAD.Updater.exe");
            // Each argument is quoted so that paths with spaces and the empty string reach the
            // updater as separate arguments.
            var quoted = Array.ConvertAll(args, a => "\"" + a + "\"");
            using (var updater = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", quoted)) { UseShellExecute = false }))
                Assert.True(updater.WaitForExit(30000));

            var started = Path.Combine(this.folder, "started.txt");
            // The installer may start after the updater exits, so the file is polled for up to 50
            // × 100 ms = 5 s.
            for (var i = 0; i < 50 && !File.Exists(started); i++)
                Thread.Sleep(100);
            // The file can appear before the script has finished writing to it.
            Thread.Sleep(100);
            return File.Exists(started) ? File.ReadAllText(started).Trim() : null;
        }

        [Fact]
        public void StartsNonMsiInstallerWithUpdateFlagOnceProcessIsGone()
        {
            Assert.Equal("[/update]", this.RunUpdater("NoSuchProcess_Click2CAD", this.CreateInstaller("Click2CAD_Installer_Bootstrapper.exe")));
        }

        [Fact]
        public void StartsMsiInstallerWithoutArguments()
        {
            Assert.Equal("[]", this.RunUpdater("NoSuchProcess_Click2CAD", this.CreateInstaller("Click2CAD.msi")));
        }

        [Fact]
        public void MissingOrEmptyArgumentsStartNothing()
        {
            var installer = this.CreateInstaller("setup.exe");
            // A lone argument, or an empty process name, must start nothing.
            Assert.Null(this.RunUpdater(installer));
            Assert.Null(this.RunUpdater("", installer));
        }
    }
}
