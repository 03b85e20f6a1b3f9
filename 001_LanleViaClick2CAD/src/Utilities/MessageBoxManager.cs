/*
 * Installs a WH_CALLWNDPROCRET hook on the calling thread, so OnHook sees each message after a
 * window procedure has handled it. When a standard dialog (class "#32770") finishes WM_INITDIALOG,
 * the hook replaces the captions of the buttons with known control IDs by texts from
 * LocalizationManager.Current. Register must run on the thread that shows the message boxes,
 * because the hook covers only that thread. Unregister removes the hook, and Current is the single
 * instance that holds it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using LanleVia.Click2CAD.Localization;

namespace LanleVia.Click2CAD.Utilities
{
    /// <summary>
    /// Gives the buttons of the message boxes that the UI thread shows their captions in the
    /// current language: a window hook catches each message box as it opens.
    /// </summary>
    public class MessageBoxManager
    {
        private const int WH_CALLWNDPROCRET = 12;
        private const int WM_INITDIALOG = 0x0110;
        private const string DialogClassName = "#32770";

        /// <summary>
        /// The standard Win32 button IDs, IDOK (1) through IDNO (7), paired with their localization
        /// keys; SetDlgItemText fails for an ID the dialog lacks, and that result is ignored.
        /// </summary>
        private static readonly (int Id, string Key)[] Buttons =
        {
            (1, "MessageBox_OK"),
            (2, "MessageBox_Cancel"),
            (3, "MessageBox_Abort"),
            (4, "MessageBox_Retry"),
            (5, "MessageBox_Ignore"),
            (6, "MessageBox_Yes"),
            (7, "MessageBox_No")
        };

        private readonly NativeMethods.HookProc hookProc;
        private IntPtr hook;

        private MessageBoxManager()
        {
            // The delegate is kept in a field so the garbage collector cannot reclaim it while
            // native code still calls the hook procedure.
            this.hookProc = this.OnHook;
        }

        public static MessageBoxManager Current { get; } = new MessageBoxManager();

        public void Register()
        {
            if (this.hook == IntPtr.Zero)
            {
                // Hooks only the current native thread, so no module handle is needed; a second
                // Register keeps the first hook.
                this.hook = NativeMethods.SetWindowsHookEx(WH_CALLWNDPROCRET, this.hookProc, IntPtr.Zero, NativeMethods.GetCurrentThreadId());
            }
        }

        public void Unregister()
        {
            if (this.hook != IntPtr.Zero)
            {
                NativeMethods.UnhookWindowsHookEx(this.hook);
                this.hook = IntPtr.Zero;
            }
        }

        private IntPtr OnHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Negative codes must be passed on without processing.
            if (nCode >= 0)
            {
                var message = (NativeMethods.CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.CWPRETSTRUCT));
                // Sixteen characters hold "#32770" and its terminator; a longer class name comes
                // back truncated and cannot match.
                var className = new StringBuilder(16);
                if (message.message == WM_INITDIALOG
                    && NativeMethods.GetClassName(message.hwnd, className, className.Capacity) > 0
                    && className.ToString() == DialogClassName)
                {
                    foreach (var (id, key) in Buttons)
                    {
                        var caption = LocalizationManager.Current.Localize(key);
                        // A key with no text in either the current or the default language leaves
                        // the button's own caption.
                        if (caption != null)
                        {
                            NativeMethods.SetDlgItemText(message.hwnd, id, caption);
                        }
                    }
                }
            }

            // Chained in every case so that other hooks on the thread still see the message.
            return NativeMethods.CallNextHookEx(this.hook, nCode, wParam, lParam);
        }
    }
}
