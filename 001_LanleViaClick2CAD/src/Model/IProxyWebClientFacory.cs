/*
 * Creates web clients, either without arguments or for the given proxy settings.
 */
using LanleVia.Click2CAD.Settings;

namespace LanleVia.Click2CAD.Model
{
    public interface IProxyWebClientFacory
    {
        IWebClient New();

        IWebClient New(IProxySettings settingsWrapper);
    }
}
