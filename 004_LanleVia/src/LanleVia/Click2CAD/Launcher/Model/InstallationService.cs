/*
 * Starts the installer bootstrapper and then shuts the launcher down. It works out whether the
 * product is installed from a path stored in the local machine registry under company and product
 * names.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using LanleVia.Click2CAD.Properties;
using Microsoft.Win32;

namespace LanleVia.Click2CAD.Launcher.Model
{
  public class InstallationService : IInstallationService
  {
    public void StartInstaller(string arguments = "")
    {
      var info = new ProcessStartInfo("Click2CAD_Installer_Bootstrapper.exe")
      {
        LoadUserProfile = true,
        Arguments = arguments
      };
      Process.Start(info);
      Application.Current.Shutdown();
    }

    [CanBeNull]
    private static string GetInstallationPath()
    {
      // Company and product names come from assembly attributes and form the subkey
      // SOFTWARE\company\product.
      var assemblyCompany = System.Windows.Forms.Application.CompanyName;
      var assemblyProduct = System.Windows.Forms.Application.ProductName;

      string path;

      // The registry view matches the process bitness. Any exception while reading yields null
      // instead of propagating.
      try
      {
        using RegistryKey localKey =
          Environment.Is64BitProcess
            ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
            : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

        using var key = localKey.OpenSubKey(@"SOFTWARE\" + assemblyCompany + @"\" + assemblyProduct);
        path = key?.GetValue(@"Path").ToString();
      }
      catch
      {
        return null;
      }

      // The file name is the executing assembly's name plus ".exe", appended to the stored path.
      var productFile = Assembly.GetExecutingAssembly().GetName().Name + ".exe";

      string productFilePath = path != null ? path + productFile : null;
      return productFilePath;
    }

    /// <summary>
    /// IsInstalled is computed once at construction. File.Exists returns false for a null path, so
    /// a failed lookup reads as not installed.
    /// </summary>
    public bool IsInstalled { get; } = File.Exists(GetInstallationPath());
  }
}
