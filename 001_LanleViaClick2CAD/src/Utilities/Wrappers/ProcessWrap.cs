/*
 * Injectable wrapper that starts a process with the given file name and argument string.
 */
using System.Diagnostics;

namespace LanleVia.Click2CAD.Utilities.Wrappers
{
#pragma warning disable CA1812 // Instantiated by dependency injection
    public class ProcessWrap : IProcessWrap
#pragma warning restore CA1812
    {
        public Process Start(string fileName, string arguments) => Process.Start(fileName, arguments);
    }
}
