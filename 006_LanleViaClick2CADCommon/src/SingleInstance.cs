using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using LanleVia.Click2CAD.Model;

namespace LanleVia.Click2CAD
{
    /// <summary>
    /// Lets one copy of the program run: the first copy holds a named mutex for the life of the
    /// process, a later one shows the first copy's window.
    /// </summary>
    public static class SingleInstance
    {
        private static Mutex mutex;

        private static bool? canStart;

        /// <summary>
        /// The registered window message that asks the first copy's window to show itself.
        /// </summary>
        internal static readonly int ShowFirstInstanceMessage = RegisterWindowMessage("ShowFirstInstance_" + ApplicationName);

        internal static string ApplicationName => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;

        public static bool CanStart
        {
            get
            {
                if (canStart == null)
                {
                    mutex = new Mutex(true, "Local\\" + ApplicationName, out var createdNew);
                    canStart = createdNew;
                }

                return canStart.Value;
            }
        }

        /// <summary>
        /// Posts the show message to the window handle the running copy saved.
        /// </summary>
        public static void ShowFirstInstance()
        {
            var handleFile = CommonDataService.GetMainWindowHandleFile();
            if (!File.Exists(handleFile) || !long.TryParse(File.ReadAllText(handleFile), out var handle))
                return;

            PostMessage(new IntPtr(handle), ShowFirstInstanceMessage, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Ends the other running processes of this program.
        /// </summary>
        public static void KillOtherRunningInstance()
        {
            using (var current = Process.GetCurrentProcess())
            {
                foreach (var process in Process.GetProcessesByName(current.ProcessName))
                {
                    if (process.Id != current.Id)
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                }
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string message);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
