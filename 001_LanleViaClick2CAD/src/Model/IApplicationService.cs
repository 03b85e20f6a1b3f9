/*
 * Facts and actions of the program: startup arguments, the install check, the assembly folder,
 * product name and version, automatic startup, and opening URLs.
 */
using System;

namespace LanleVia.Click2CAD.Model
{
    public interface IApplicationService
    {
        string[] StartupArgs { get; set; }

        bool IsInstalledAssembly { get; }

        string AssemblyLocation { get; }

        string LegacyProductName { get; }

        Version ProductVersion { get; }

        bool IsAutomaticStartupEnabled();

        void ChangeAutomaticStartup(bool enabled);

        void OpenUrl(string url);
    }
}
