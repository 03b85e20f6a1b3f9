/*
 * Tests the launcher: its main view model's Start command, with one recorder serving as both the
 * application and the installation service, and the installation check beside a copy of the
 * launcher. It also checks whether the launcher, copied alone into an empty folder, can still
 * reach the assembly it names Common. For that check the test compiles a small probe program, runs
 * it as its own process and compares what it prints.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using LanleVia.Click2CAD.Launcher.Model;
using LanleVia.Click2CAD.Launcher.ViewModel;
using CommonDataService = LanleVia.Click2CAD.Model.CommonDataService;
using SystemWrapper.IO;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Jobs 17 and 18: the launcher's Start choice and its embedded dependencies.
    /// </summary>
    public class LauncherTests
    {
        /// <summary>
        /// One recorder is passed as both services that the view model takes.
        /// </summary>
        private readonly StartRecorder recorder = new StartRecorder();

        private MainViewModel CreateViewModel()
        {
            return new MainViewModel(this.recorder, this.recorder, new CommonDataService(new DirectoryWrap(), new FileWrap()));
        }

        [Fact]
        public void StartRunsTheCheckedChoice()
        {
            var viewModel = this.CreateViewModel();
            // With no choice changed, Start runs the application.
            viewModel.StartCommand.Execute(null);
            Assert.Equal("application", this.recorder.Started);

            viewModel = this.CreateViewModel();
            viewModel.IsRunChecked = false;
            viewModel.IsInstallationChecked = true;
            viewModel.StartCommand.Execute(null);
            Assert.Equal("installer", this.recorder.Started);

            // Reset so that a Start that does nothing leaves Started null.
            this.recorder.Started = null;
            viewModel.IsInstallationChecked = false;
            viewModel.StartCommand.Execute(null);
            Assert.Null(this.recorder.Started);
        }

        [Fact]
        public void WithoutTheProductKeyNothingIsInstalledEvenBesideALauncher()
        {
            // Moves the working directory to the folder of the launcher assembly, where
            // IxsaTix.exe lies; even so, the service reports the product as not installed.
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(InstallationService).Assembly.Location);
            Assert.True(File.Exists("IxsaTix.exe"));

            Assert.False(new InstallationService().IsInstalled);
        }

        [Fact]
        public void LauncherAloneInAFolderServesCommonFromItself()
        {
            // A process of its own, with a copy of IxsaTix.exe alone: the probe runs the launcher's module initializer, as
            // the runtime does before Main, then a method of the launcher that names Common.
            var folder = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The launcher assembly is copied under the name IxsaTix.exe so the probe can load it
            // by that relative name from its working directory.
            File.Copy(typeof(MainViewModel).Assembly.Location, Path.Combine(folder, "IxsaTix.exe"));
            var parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(folder, "Probe.exe") };
            // Compiled into Probe.exe in the same folder; any compile error fails the test at the
            // next assert.
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, @"
                using System.Reflection;

                class Probe
                {
                    static void Main()
                    {
                        var launcher = Assembly.LoadFrom(""IxsaTix.exe"");
                        System.Runtime.CompilerServices.RuntimeHelpers.RunModuleConstructor(launcher.ManifestModule.ModuleHandle);
                        var entryPoint = launcher.GetType(""LanleVia.Click2CAD.Launcher.EntryPoint"", true);
                        System.Console.Write(entryPoint.GetMethod(""StartedInQuiteInstallationMode"", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
                    }
                }");
            Assert.False(results.Errors.HasErrors);

            // Runs the probe under mono in the folder, with both output streams redirected.
            using (var probe = Process.Start(new ProcessStartInfo("mono", "Probe.exe") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                // Joining both streams means that any error text makes the output differ from the
                // expected "False".
                var output = probe.StandardOutput.ReadToEnd() + probe.StandardError.ReadToEnd();
                probe.WaitForExit();
                // The folder is deleted before the assert, so a failing comparison does not leave
                // it behind.
                Directory.Delete(folder, true);
                Assert.Equal("False", output);
            }
        }

        /// <summary>
        /// Records which start method ran and always reports that nothing is installed.
        /// </summary>
        private class StartRecorder : IApplicationService, IInstallationService
        {
            public string Started { get; set; }

            public Version ProductVersion => new Version(1, 0);

            public bool IsInstalled => false;

            public void StartApplication(string arguments = "") => this.Started = "application";

            public void StartInstaller(string arguments = "") => this.Started = "installer";
        }
    }
}
