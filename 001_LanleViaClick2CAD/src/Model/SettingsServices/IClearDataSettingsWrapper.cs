/*
 * Settings flags asking for the cache and the saved logins to be cleared.
 */
using LanleVia.Click2CAD.Settings;

namespace LanleVia.Click2CAD.Model.SettingsServices
{
    public interface IClearDataSettingsWrapper : ISettings
    {
        bool ClearCache { get; set; }

        bool ClearLogins { get; set; }
    }
}
