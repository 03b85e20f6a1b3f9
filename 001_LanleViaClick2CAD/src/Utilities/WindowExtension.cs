/*
 * Tells whether a WPF window is actually on top at its own centre by comparing its native handle
 * with the window found at that point.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class WindowExtension
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        public static bool IsWindowVisible(this Window window)
        {
            WindowInteropHelper interopHelper = new WindowInteropHelper(window);
            // The centre uses Left, Top, Width and Height truncated to int; for example Left 100
            // and Width 301 give 100 + 150.5 = 250.5, so x becomes 250.
            System.Drawing.Point mousePoint = new System.Drawing.Point((int)(window.Left + window.Width / 2), (int)(window.Top + window.Height / 2));
            // The result is true only when the topmost window at that point is this window itself;
            // a child or overlapping window there makes it false.
            return interopHelper.Handle == NativeMethods.WindowFromPoint(mousePoint);
        }
    }
}
