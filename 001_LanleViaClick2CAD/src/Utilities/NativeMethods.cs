/*
 * Declares P/Invoke signatures for user32 window, hook, clipboard, message and dialog functions,
 * and kernel32's thread ID. MessageBoxManager combines SetWindowsHookEx, CallNextHookEx,
 * GetClassName, SetDlgItemText and GetCurrentThreadId to relabel message box buttons.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LanleVia.Click2CAD.Utilities
{
    /// <summary>
    /// The user32 functions the program calls.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The shape every hook procedure must have; an nCode below zero means the call must go
        /// straight to CallNextHookEx.
        /// </summary>
        internal delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The field order matches the native CWPRETSTRUCT, so Marshal.PtrToStructure can read the
        /// hook's lParam into it; reordering the fields breaks that read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CWPRETSTRUCT
        {
            public IntPtr lResult;
            public IntPtr lParam;
            public IntPtr wParam;
            public uint message;
            public IntPtr hwnd;
        }

        [DllImport("user32.dll")]
        internal static extern IntPtr WindowFromPoint(System.Drawing.Point point);

        [DllImport("user32.dll")]
        internal static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

        /// <summary>
        /// The meaning of the pointer-sized wParam and lParam depends on msg.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool UnhookWindowsHookEx(IntPtr idHook);

        [DllImport("user32.dll")]
        internal static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Writes at most nMaxCount characters, terminator included, into the builder and returns
        /// the copied length, or 0 on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetDlgItemText(IntPtr hDlg, int nIDDlgItem, string lpString);

        /// <summary>
        /// The native thread ID, which a thread-local SetWindowsHookEx needs; it is not the managed
        /// thread ID.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern int GetCurrentThreadId();
    }
}
