using System;
using System.Reflection;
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
        private readonly StartRecorder recorder = new StartRecorder();

        private MainViewModel CreateViewModel()
        {
            return new MainViewModel(this.recorder, this.recorder, new CommonDataService(new DirectoryWrap(), new FileWrap()));
        }

        [Fact]
        public void StartRunsTheCheckedChoice()
        {
            var viewModel = this.CreateViewModel();
            viewModel.StartCommand.Execute(null);
            Assert.Equal("application", this.recorder.Started);

            viewModel = this.CreateViewModel();
            viewModel.IsRunChecked = false;
            viewModel.IsInstallationChecked = true;
            viewModel.StartCommand.Execute(null);
            Assert.Equal("installer", this.recorder.Started);

            this.recorder.Started = null;
            viewModel.IsInstallationChecked = false;
            viewModel.StartCommand.Execute(null);
            Assert.Null(this.recorder.Started);
        }

        [Fact]
        public void LoaderServesAnEmbeddedAssemblyItsTableNames()
        {
            var loader = typeof(MainViewModel).Assembly.GetType("Costura.AssemblyLoader", true);
            var resolve = loader.GetMethod("ResolveAssembly", BindingFlags.Public | BindingFlags.Static);

            var assembly = (Assembly)resolve.Invoke(null, new object[] { null, new ResolveEventArgs("System.Windows.Interactivity, Version=4.5.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") });

            Assert.Equal("System.Windows.Interactivity", assembly.GetName().Name);
            Assert.Equal(string.Empty, assembly.Location);
            Assert.Null(resolve.Invoke(null, new object[] { null, new ResolveEventArgs("Not.Embedded, Version=1.0.0.0") }));
        }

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
