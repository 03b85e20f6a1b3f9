using System;
using System.Linq;

namespace LanleVia.Click2CAD.Settings.Providers
{
    /// <summary>
    /// The arguments the process was started with, without the program path.
    /// </summary>
    public class CommandLineService
    {
        private readonly string[] arguments = Environment.GetCommandLineArgs().Skip(1).ToArray();

        /// <summary>
        /// The arguments as one string; an argument holding a space is quoted.
        /// </summary>
        public string CommandLine => string.Join(" ", this.arguments.Select(a => a.Contains(" ") ? "\"" + a + "\"" : a));

        public bool ContainsFlag(string flag)
        {
            return this.arguments.Any(a => string.Equals(a, flag, StringComparison.OrdinalIgnoreCase));
        }
    }
}
