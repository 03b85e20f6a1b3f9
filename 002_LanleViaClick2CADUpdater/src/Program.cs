/*
 * Waits for every running process with the name given in the first argument to exit, then launches
 * the file at the path in the second argument from that file's own folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace LanleVia.Click2CAD.Updater;

public class Program
{
    /// <summary>
    /// The counter starts at 1, so the error appears after nine 500 ms waits, about 4.5 seconds per
    /// process.
    /// </summary>
    private const int MaxProcessKillTrials = 10;

    private static void Main(string[] args)
    {
        // Missing arguments end the program silently without launching anything.
        if (args.Length < 2)
        {
            return;
        }

        var appAssemblyItemTitle = args[0];
        var lanleViaAssemblyPathName = args[1];
        if (string.IsNullOrEmpty(appAssemblyItemTitle) || string.IsNullOrEmpty(lanleViaAssemblyPathName))
        {
            return;
        }

        // The match is exact and case-sensitive against the process name, which has no .exe
        // extension.
        var processesToTerminate = Process.GetProcesses().Where(t => t.ProcessName.Equals(appAssemblyItemTitle, StringComparison.Ordinal));
        foreach (var process in processesToTerminate)
        {
            var processKillTrials = 1;
            // A process still running at the limit stops the whole update, including any later
            // processes.
            while (!process.HasExited)
            {
                if (processKillTrials == MaxProcessKillTrials)
                {
                    MessageBox.Show("Failed to terminate Click2CAD. Exceeded max trials count.", "Click2CAD Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                Thread.Sleep(500);
                processKillTrials++;
            }
        }

        // The comparison is case-sensitive, so only a lowercase .msi path runs without arguments;
        // anything else gets /update.
        var processArgs = Path.GetExtension(lanleViaAssemblyPathName).Equals(".msi") ? string.Empty : "/update";

        var processStartInfo = new ProcessStartInfo(lanleViaAssemblyPathName, processArgs)
        {
            LoadUserProfile = true,
            WorkingDirectory = Path.GetDirectoryName(lanleViaAssemblyPathName)??string.Empty
        };

        Process.Start(processStartInfo);
    }
}
