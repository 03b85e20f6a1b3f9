/*
 * Launches the main executable with the given arguments and then shuts the launcher down. It also
 * exposes the launcher's own assembly version.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace LanleVia.Click2CAD.Launcher.Model
{
  public class ApplicationService : IApplicationService
  {
    public void StartApplication(string arguments = "")
    {
      var info = new ProcessStartInfo("LanleVia_Click2CAD.exe")
      {
        LoadUserProfile = true,
        Arguments = arguments
      };
      Process.Start(info);
      Application.Current.Shutdown();
    }

    /// <summary>
    /// ProductVersion is evaluated once, when the service is constructed.
    /// </summary>
    public Version ProductVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version;
  }
}
