/*
 * Contract for reading the product version and launching the application.
 */
using System;

namespace LanleVia.Click2CAD.Launcher.Model
{
  public interface IApplicationService
  {
    Version ProductVersion { get; }
    void StartApplication(string arguments = "");
  }
}
