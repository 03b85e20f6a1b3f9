/*
 * Hooks the window's Win32 message handling so that the message SingleInstance.ShowFirstInstance
 * posts from a second copy restores this window if it is minimized, then shows and activates it.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// A window that shows itself when a second copy of the program asks it to.
    /// </summary>
    public class SingleInstanceWindow : Window
    {
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook needs the window's HWND, which exists only from OnSourceInitialized on, so
            // it cannot be added earlier.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(this.WndProc);
        }

        protected virtual void ShowWindow()
        {
            if (this.WindowState == WindowState.Minimized)
                this.WindowState = WindowState.Normal;

            this.Show();
            this.Activate();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == SingleInstance.ShowFirstInstanceMessage)
            {
                this.ShowWindow();
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
