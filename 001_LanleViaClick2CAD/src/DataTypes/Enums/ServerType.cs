/*
 * Tells whether a login is asked for by the server or by a proxy.
 */
namespace LanleVia.Click2CAD.DataTypes.Enums
{
    public enum ServerType
    {
        Server,
        Proxy
    }
}
