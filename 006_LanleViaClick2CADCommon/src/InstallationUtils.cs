using Microsoft.Win32;

namespace LanleVia.Click2CAD
{
    public static class InstallationUtils
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>
        /// A product is installed when its product code has an uninstall entry in the 64- or the
        /// 32-bit registry view.
        /// </summary>
        public static bool IsSoftwareInstalled(string productCode)
        {
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var key = localMachine.OpenSubKey(UninstallKey + productCode))
                {
                    if (key != null)
                        return true;
                }
            }

            return false;
        }
    }
}
