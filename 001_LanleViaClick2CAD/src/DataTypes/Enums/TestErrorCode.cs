/*
 * Error codes for a failed host, port, port range, credentials or proxy check.
 */
namespace LanleVia.Click2CAD.DataTypes.Enums
{
    public enum TestErrorCode
    {
        HostError,
        PortError,
        PortOutOfRange,
        CredentialsError,
        UnknownProxyError
    }
}
