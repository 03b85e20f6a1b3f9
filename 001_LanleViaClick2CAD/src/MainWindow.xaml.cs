/*
 * Code-behind for the main window, which can hide in the system tray. It keeps Topmost in step
 * with the view model and applies startup switches to the initial window state. It asks for
 * confirmation before a user close. It listens for "Downloader" pipeline status messages to show
 * or close a tray balloon and to show an error dialog. Two flags record whether the downloader
 * balloon or the update balloon is showing, so that balloon clicks can open the update dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Utilities;
using LanleVia.Click2CAD.View;
using LanleVia.Click2CAD.ViewModel;
using Hardcodet.Wpf.TaskbarNotification;
using GalaSoft.MvvmLight.Messaging;

namespace LanleVia.Click2CAD {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : View.SingleInstanceWindow {

        /// <summary>
        /// Taken from DataContext in the constructor. It is null if the DataContext is not a
        /// MainViewModel, in which case no view model events are hooked.
        /// </summary>
        private readonly MainViewModel viewModel;

        /// <summary>
        /// Set when the downloader balloon is shown, and cleared on Error or Ready, so that
        /// repeated Preparing or Downloading messages show only one balloon.
        /// </summary>
        private bool isDownloaderBalloonDisplayed;

        /// <summary>
        /// When true, clicking a balloon also runs ShowUpdateDialogCommand.
        /// </summary>
        private bool isUpdateBalloonDispalyed;

        public MainWindow()
        {
            InitializeComponent();

            viewModel = DataContext as MainViewModel;

            if (viewModel != null)
            {
                viewModel.UpdateDetected += ViewModelOnUpdateDetected;
                viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                Topmost = viewModel.IsAlwaysOnTopEnabled;
            }

            Messenger.Default.Register<GenericMessage<PipelineStatus>>(this, "Downloader", OnMessageReceived);
            // Calling OnStateChanged after SetInitialWindowState applies the tray rule to the
            // starting state, so a minimized start also drops the taskbar entry when tray
            // minimization is enabled.
            Loaded += (sender, args) =>
            {
                SetInitialWindowState();
                OnStateChanged(EventArgs.Empty);
            };
        }


        private void SetInitialWindowState()
        {
            // "/startup" minimizes the window only if tray minimization is enabled, while
            // "/minimized" always does. "/hidden" also removes the taskbar button whatever the
            // tray setting is.
            if (viewModel.StartupArgs.Contains("/startup") && viewModel.IsSystrayMinimalizationEnabled)
            {
                WindowState = WindowState.Minimized;
            }

            if (viewModel.StartupArgs.Contains("/minimized"))
            {
                WindowState = WindowState.Minimized;
            }

            if (viewModel.StartupArgs.Contains("/hidden"))
            {
                WindowState = WindowState.Minimized;
                ShowInTaskbar = false;
            }
        }

        private void ViewModelOnPropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsAlwaysOnTopEnabled"))
            {
                Topmost = viewModel.IsAlwaysOnTopEnabled;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // A shutdown through App.CloseApplication closes the window without asking.
            if (Environment.ExitCode == App.InternalCloseExitCode)
            {
                return;
            }

            var closeMessage = LocalizationManager.Current.Localize("MainWindow_CloseMessage") ?? "";
            // OK lets the close go ahead; Cancel sets e.Cancel and keeps the window open.
            var result = MessageBox.Show(this, closeMessage, Title, MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (result == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
            else
            {
                // Cleanup and unregistering run only when the close is confirmed.
                ViewModelLocator.Cleanup();
                Messenger.Default.Unregister<GenericMessage<PipelineStatus>>(this, "Downloader", OnMessageReceived);
            }
        }

        protected override void OnStateChanged(EventArgs e)
        {

            // The window is only hidden here. ShowWindow sets ShowInTaskbar back to true when the
            // window is restored.
            if (WindowState == WindowState.Minimized && viewModel?.IsSystrayMinimalizationEnabled == true)
            {
                ShowInTaskbar = false;
            }

            base.OnStateChanged(e);
        }

        protected override void ShowWindow()
        {
            base.ShowWindow();
            ShowInTaskbar = true;
        }

        private void ExitSystrayButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnMessageReceived(GenericMessage<PipelineStatus> notification)
        {
            // Dispatcher.Invoke runs the balloon and dialog work on the window's UI thread,
            // whichever thread sent the message.
            Dispatcher.Invoke(() =>
            {
                // The progress balloon appears only while the window is not visible and no
                // downloader balloon is showing yet.
                if (
                    (notification.Content == PipelineStatus.Preparing ||
                     notification.Content == PipelineStatus.Downloading) && !isDownloaderBalloonDisplayed &&
                    !WindowExtension.IsWindowVisible(this))
                {
                    var downloaderBalloon = new DownloaderBalloon();
                    downloaderBalloon.MouseLeftButtonDown += TaskbarIcon_OnTrayBalloonTipClicked;
                    TaskbarIcon.ShowCustomBalloon(downloaderBalloon, PopupAnimation.Slide, null);
                    isDownloaderBalloonDisplayed = true;
                }
                else if (notification.Content == PipelineStatus.Error)
                {
                    TaskbarIcon.CloseBalloon();
                    isDownloaderBalloonDisplayed = false;
                    // The window is brought back before the modal error dialog, so that the dialog
                    // has a visible owner.
                    ShowWindow();
                    var errorDialog = new DownloaderErrorDialog
                    {
                        Owner = this
                    };
                    errorDialog.ShowDialog();
                }
                else if (notification.Content == PipelineStatus.Ready)
                {
                    TaskbarIcon.CloseBalloon();
                    isDownloaderBalloonDisplayed = false;
                }
            });
            isUpdateBalloonDispalyed = false;
        }

        private void OpenSystrayButton_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }

        /// <summary>
        /// Handles clicks on the downloader balloon (wired up in OnMessageReceived) and opens the
        /// update dialog only while the update flag is set.
        /// </summary>
        private void TaskbarIcon_OnTrayBalloonTipClicked(Object sender, RoutedEventArgs e)
        {
            ShowWindow();
            if (isUpdateBalloonDispalyed)
            {
                viewModel.ShowUpdateDialogCommand.Execute(null);
            }
        }

        private void taskbarIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Toggles the window: from minimized it is restored through ShowWindow, and from any
            // other state it is minimized.
            if (WindowState == WindowState.Minimized)
            {
                ShowWindow();
            }
            else
            {
                WindowState = WindowState.Minimized;
            }
        }

        private void ViewModelOnUpdateDetected(object sender, EventArgs eventArgs)
        {
            Dispatcher.Invoke(() =>
            {
                TaskbarIcon.ShowBalloonTip(System.Windows.Forms.Application.ProductName, LocalizationManager.Current.Localize("Balloon_UpdateAvailable"), BalloonIcon.Info);
            });
            // Setting this flag makes the next balloon click also open the update dialog.
            isUpdateBalloonDispalyed = true;
        }
    }
}
