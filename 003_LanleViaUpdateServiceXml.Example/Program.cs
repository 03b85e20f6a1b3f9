using System;
using LanleVia.UpdateService.Xml;

namespace LanleVia.UpdateService.Xml.Example
{
    /// <summary>
    /// Reads the changelog file named on the command line and prints it as XML and as HTML.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var changelog = ChangelogParser.FromFile(args.Length > 0 ? args[0] : null);
            if (changelog == null)
            {
                Console.Error.WriteLine("Changelog file not found: " + (args.Length > 0 ? args[0] : "(none given)"));
                return 1;
            }

            Console.WriteLine(changelog.ToXml());
            Console.WriteLine(changelog.ToHtml());
            return 0;
        }
    }
}
