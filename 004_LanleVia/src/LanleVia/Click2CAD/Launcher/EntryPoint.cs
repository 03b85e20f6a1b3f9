/*
 * The process entry point enforces a single instance before it creates and runs the WPF App.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using LanleVia.Click2CAD.Settings.Providers;

namespace LanleVia.Click2CAD.Launcher
{
  public class EntryPoint
  {
    [STAThread, DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public static void Main()
    {
      // When another instance runs, a quiet install (/i with /q or /qn) kills it and continues.
      // Any other start brings the first instance forward and exits.
      if (!SingleInstance.CanStart)
      {
        if (StartedInQuiteInstallationMode())
          SingleInstance.KillOtherRunningInstance();
        else
        {
          SingleInstance.ShowFirstInstance();
          return;
        }
      }

      var application = new App();
      application.InitializeComponent();
      application.Run();
    }

    private static bool StartedInQuiteInstallationMode()
    {
      var commandLineService = new CommandLineService();
      return commandLineService.ContainsFlag("/i") && (commandLineService.ContainsFlag("/q") || commandLineService.ContainsFlag("/qn"));
    }
  }
}
