/*
 * Custom tray balloon that shows download progress. It takes over the closing animation: on close
 * it marks itself as closing, and it closes its own popup once the fade-out finishes.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Hardcodet.Wpf.TaskbarNotification;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    ///     Interaction logic for DownloaderBalloon.xaml
    /// </summary>
    public partial class DownloaderBalloon
    {
        private bool isClosing;

        public DownloaderBalloon()
        {
            InitializeComponent();
            // The closing handler lets this control run its own fade-out.
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Once closing has started, hovering no longer restarts the close timer.
            if (isClosing) return;

            var parent = TaskbarIcon.GetParentTaskbarIcon(this);
            parent.ResetBalloonCloseTimer();
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            // Handled is set to true to stop the default close, so the fade-out can run first.
            e.Handled = true;
            isClosing = true;
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // The balloon is hosted in a Popup, and closing that popup removes the balloon after
            // the fade.
            var popup = (Popup) Parent;
            popup.IsOpen = false;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.CloseBalloon();
        }
    }
}
