/*
 * Contract for reporting installation state and starting the installer.
 */
namespace LanleVia.Click2CAD.Launcher.Model
{
  public interface IInstallationService
  {
    bool IsInstalled { get; }
    void StartInstaller(string arguments = "");
  }
}
