/*
 * Starts a process from a file name and arguments, behind an interface.
 */
using System.Diagnostics;

namespace LanleVia.Click2CAD.Utilities.Wrappers
{
    public interface IProcessWrap
    {
        Process Start(string fileName, string arguments);
    }
}
