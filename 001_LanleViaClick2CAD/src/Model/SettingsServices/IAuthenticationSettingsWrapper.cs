/*
 * Settings that hold all saved logins as a single string.
 */
using LanleVia.Click2CAD.Settings;

namespace LanleVia.Click2CAD.Model.SettingsServices
{
    public interface IAuthenticationSettingsWrapper : ISettings
    {
        string Credentials { get; set; }
    }
}
