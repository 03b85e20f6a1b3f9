/*
 * Fetches the connection tests for the current proxy settings and runs them one after another. As
 * each test finishes, it moves from Running into Passed or Failed so the dialog can show progress.
 * StartAsync and the cancel command share one CancellationTokenSource, and either side may dispose
 * it. However the run ends (completion, cancellation or an exception), the HTTP and HTTPS failure
 * flags are computed from Failed and TestsCompleted becomes true.
 */
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Model.ConnectionTest;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace LanleVia.Click2CAD.ViewModel.OptionsDialog
{
    public class ConnectionTestDialogViewModel : ViewModelBase
    {
        private readonly IConnectionTestService connectionTestService;
        private readonly ILocalizationManager localizationManager;
        private readonly IProxySettings proxySettingsWrapper;
        private CancellationTokenSource cts;
        private ObservableCollection<ConnectionTestViewModel> failed = new ObservableCollection<ConnectionTestViewModel>();
        private bool httpsTestsFailed;
        private bool httpTestsFailed;
        private ObservableCollection<ConnectionTestViewModel> running = new ObservableCollection<ConnectionTestViewModel>();
        private ObservableCollection<ConnectionTestViewModel> passed = new ObservableCollection<ConnectionTestViewModel>();
        private ConnectionTestViewModel selected;
        private bool testsCompleted;

        public ConnectionTestDialogViewModel(IConnectionTestService connectionTestService,
                                             ILocalizationManager localizationManager,
                                             IProxySettings proxySettingsWrapper)
        {
            this.connectionTestService = connectionTestService;
            this.localizationManager = localizationManager;
            this.proxySettingsWrapper = proxySettingsWrapper;
            CancelCommand = new RelayCommand(CancelCommandExecute);
        }

        /// <summary>
        /// These three flags are derived from the collections and raise no notifications of their
        /// own. StartAsync therefore raises PropertyChanged for them by hand after changing a
        /// collection.
        /// </summary>
        public bool AnyTestsFailed => Failed.Count > 0;

        public bool AnyTestsNotRun => Running.Count > 0;

        public bool AnyTestsPassed => Passed.Count > 0;

        public ICommand CancelCommand { get; }

        public ObservableCollection<ConnectionTestViewModel> Failed
        {
            get => failed;
            set => Set(ref failed, value);
        }

        public bool HttpsTestsFailed
        {
            get => httpsTestsFailed;
            set => Set(ref httpsTestsFailed, value);
        }

        public bool HttpTestsFailed
        {
            get => httpTestsFailed;
            set => Set(ref httpTestsFailed, value);
        }

        public ObservableCollection<ConnectionTestViewModel> Running
        {
            get => running;
            set => Set(ref running, value);
        }

        public ObservableCollection<ConnectionTestViewModel> Passed
        {
            get => passed;
            set => Set(ref passed, value);
        }

        public ConnectionTestViewModel Selected
        {
            get => selected;
            set => Set(ref selected, value);
        }

        public bool TestsCompleted
        {
            get => testsCompleted;
            set => Set(ref testsCompleted, value);
        }

        /// <summary>
        /// As an async void method, callers cannot await it or observe its exceptions. Any
        /// exception inside the try is swallowed, and completion is signalled only through
        /// TestsCompleted.
        /// </summary>
        public async void StartAsync()
        {
            Passed.Clear();
            Failed.Clear();
            Running.Clear();
            RaisePropertyChanged(nameof(AnyTestsFailed));
            RaisePropertyChanged(nameof(AnyTestsPassed));
            TestsCompleted = false;
            
            // A fresh source is created for each run. The previous one has already been disposed
            // and set to null, either by the finally block or by the cancel command.
            cts = new CancellationTokenSource();
            try
            {
				var tests = await connectionTestService.GetTestsAsync(proxySettingsWrapper, cts.Token);
                var viewModels = tests.Select(test => new ConnectionTestViewModel(test, localizationManager, proxySettingsWrapper))
                                      .ToArray();

                foreach (var vm in viewModels)
                    Running.Add(vm);

                RaisePropertyChanged(nameof(AnyTestsNotRun));

                // Tests run strictly in sequence, because each one is awaited before the next
                // starts. With three tests, the second begins only after the first has been moved
                // into Passed or Failed.
                foreach (var vm in viewModels)
                {
                    // If this await throws, the loop ends. The test that threw and every later
                    // test stay in Running, and control goes to the finally block.
                    await vm.StartAsync(cts.Token);
                    Running.Remove(vm);
                    if (vm.IsFailed)
                    {
                        Failed.Add(vm);
                        RaisePropertyChanged(nameof(AnyTestsFailed));
                    }
                    else
                    {
                        Passed.Add(vm);
                        RaisePropertyChanged(nameof(AnyTestsPassed));
                    }

                    RaisePropertyChanged(nameof(AnyTestsNotRun));
                }
            }
            catch
            {
                // Ignore
            }
            finally
            {
                // Disposing here also sets cts to null. A cancel click after the run ends then
                // does nothing.
                DisposeCancelationTokenSource();
                // The failures are split by protocol, which allows the dialog to report HTTP and
                // HTTPS problems separately. Both flags are false when Failed is empty.
                HttpTestsFailed = failed.Any(t => t.IsFailed && !t.IsHttps);
                HttpsTestsFailed = failed.Any(t => t.IsFailed && t.IsHttps);
                TestsCompleted = true;
            }
        }

        private void CancelCommandExecute()
        {
            // After cancelling, the source is disposed and set to null right away. When the
            // finally block in StartAsync calls dispose again, it finds null and does nothing.
            cts?.Cancel();
            DisposeCancelationTokenSource();
        }

        private void DisposeCancelationTokenSource()
        {
            cts?.Dispose();
            cts = null;
        }
    }
}
