/*
 * Reports facts about the running program and controls whether it launches at sign-in. A copy
 * counts as installed when the folder recorded under the installation registry key matches the
 * folder of the running assembly. Automatic startup is only a shortcut in the Startup special
 * folder: the shortcut service creates it with the startup argument or deletes it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace LanleVia.Click2CAD.Model
{
    public class ApplicationService : IApplicationService
    {
        private const string InstallationKey = @"SOFTWARE\LanleVia\Click2CAD";
        private const string StartupArgument = "/startup";

        private readonly IShortcutService shortcutService;

        public ApplicationService(IShortcutService shortcutService)
        {
            this.shortcutService = shortcutService;
        }

        /// <summary>
        /// Starts as an empty array rather than null, so it can be read before any startup
        /// arguments are stored.
        /// </summary>
        public string[] StartupArgs { get; set; } = new string[0];

        /// <summary>
        /// An installed copy runs from the folder that the installer wrote to the registry.
        /// </summary>
        public bool IsInstalledAssembly
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(InstallationKey))
                {
                    var installationPath = key?.GetValue("Path") as string;
                    // A missing key or an empty Path value means not installed. Otherwise the path
                    // is made absolute, its trailing separators are stripped, and it is compared
                    // without regard to case, so a recorded C:\App\ matches a running folder of
                    // c:\app.
                    return !string.IsNullOrEmpty(installationPath)
                        && string.Equals(Path.GetFullPath(installationPath).TrimEnd(Path.DirectorySeparatorChar), this.AssemblyLocation, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        public string AssemblyLocation => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public string LegacyProductName => "LanleViaClick2CAD";

        public Version ProductVersion => Assembly.GetExecutingAssembly().GetName().Version;

        public bool IsAutomaticStartupEnabled()
        {
            return this.shortcutService.ShortcutExists(Environment.SpecialFolder.Startup);
        }

        public void ChangeAutomaticStartup(bool enabled)
        {
            if (enabled)
                this.shortcutService.CreateShortcut(Environment.SpecialFolder.Startup, StartupArgument);
            else
                this.shortcutService.DeleteShortcut(Environment.SpecialFolder.Startup);
        }

        public void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url));
        }
    }
}
